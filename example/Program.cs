// Draws a white disc on black, then measures the circle with DradaZo.Algorithm.Metrology and
// prints what comes back.
using System;
using System.Collections.Generic;
using DradaZo;
using OpenCvSharp;

Mat image = new Mat(400, 400, MatType.CV_8UC1, Scalar.All(0));
Cv2.Circle(image, new Point(200, 210), 100, Scalar.All(255), -1);

bool found = DradaZo.Algorithm.Metrology.FindCircle(image, new Point2f(195, 205), 95, 40, 5, 1, 20,
    Translation.All, Selection.Strongest, 36, 0.7, out Point2f center, out double radius, out List<bool> circleResults);
Console.WriteLine($"FindCircle: {found}, center ({center.X:F2}, {center.Y:F2}), radius {radius:F2}, " +
    $"{circleResults.FindAll(r => r).Count} of {circleResults.Count} calipers found an edge");
