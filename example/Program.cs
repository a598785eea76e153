// Draws a white disc and a white rectangle on black, then measures the circle and the rectangle's
// top edge with DradaZo.Algorithm.Metrology and prints what comes back.
using System;
using System.Collections.Generic;
using DradaZo;
using OpenCvSharp;

Mat image = new Mat(400, 400, MatType.CV_8UC1, Scalar.All(0));
Cv2.Circle(image, new Point(200, 210), 100, Scalar.All(255), -1);
Cv2.Rectangle(image, new Rect(40, 330, 320, 50), Scalar.All(255), -1);

bool found = DradaZo.Algorithm.Metrology.FindCircle(image, new Point2f(195, 205), 95, 40, 5, 1, 20,
    Translation.All, Selection.Strongest, 36, 0.7, out Point2f center, out double radius, out List<bool> circleResults);
Console.WriteLine($"FindCircle: {found}, center ({center.X:F2}, {center.Y:F2}), radius {radius:F2}, " +
    $"{circleResults.FindAll(r => r).Count} of {circleResults.Count} calipers found an edge");

found = DradaZo.Algorithm.Metrology.FindLine(image, new Point2f(60, 325), new Point2f(340, 325), 30, 5, 1, 20,
    Translation.All, Selection.Strongest, 10, 0.7, out Point2f lineStart, out Point2f lineEnd, out List<bool> lineResults);
Console.WriteLine($"FindLine: {found}, from ({lineStart.X:F2}, {lineStart.Y:F2}) to ({lineEnd.X:F2}, {lineEnd.Y:F2}), " +
    $"{lineResults.FindAll(r => r).Count} of {lineResults.Count} calipers found an edge");
