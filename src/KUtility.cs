/*
 * Angle conversions and OpenCV overlay drawing. Each shape method takes the four corners of a
 * RotatedRect and joins chosen corners with anti-aliased lines drawn into the passed image.
 */
using OpenCvSharp;
using System;

namespace DradaZo
{
  public class KUtility
  {
    /// <summary>
    /// Radians to degrees; e.g. Math.PI gives 180.
    /// </summary>
    public double ToDeg(double x)
    {
      return x * 180 / Math.PI;
    }

    public double ToRad(double x)
    {
      return x * Math.PI / 180;
    }

    public void DrawArrow(ref Mat image, Point2d p1, Point2d p2, int size, Scalar color, int thickness = 1)
    {

      if (image.Empty())
        return;

      //计算线段斜率
      var k = (p2.Y - p1.Y) / (p2.X - p1.X);
      // angle is the direction of p1→p2 in degrees, within [−90, 90]; a vertical segment makes k
      // infinite and so gives ±90.
      var angle = Math.Atan(k) * 180 / Math.PI;

      //绘制箭头
      Cv2.Line(image, (int)p1.X, (int)p1.Y, (int)p2.X, (int)p2.Y, color, thickness, LineTypes.AntiAlias);
      // The head comes from a size × size/2 rectangle centered on the tip and turned to the
      // segment; e.g. size 20 puts its corners 10 px along the line and 5 px to either side of p2.
      RotatedRect rect = new RotatedRect(new Point2f((float)p2.X, (float)p2.Y), new Size2f(size, size * 0.5), (float)angle);
      Point2f[] points = rect.Points();
      // Both branches need p1.X <= p2.X, so the test reduces to that; corners 0 and 1 lie on the
      // rectangle's side at −size/2 along its axis, behind a rightward tip.
      if (angle >= 0 && p1.X <= p2.X || angle < 0 && p1.X <= p2.X)
      {
        Cv2.Line(image, (int)p2.X, (int)p2.Y, (int)points[0].X, (int)points[0].Y, color, thickness, LineTypes.AntiAlias);
        Cv2.Line(image, (int)p2.X, (int)p2.Y, (int)points[1].X, (int)points[1].Y, color, thickness, LineTypes.AntiAlias);
      }
      else
      {
        Cv2.Line(image, (int)p2.X, (int)p2.Y, (int)points[2].X, (int)points[2].Y, color, thickness, LineTypes.AntiAlias);
        Cv2.Line(image, (int)p2.X, (int)p2.Y, (int)points[3].X, (int)points[3].Y, color, thickness, LineTypes.AntiAlias);
      }
    }

    public void DrawCross(ref Mat image, Point2d p, double angle, double size, Scalar color, int thickness = 1)
    {
      if (image.Empty())
        return;

      // The cross is the two diagonals of a size × size/2 rectangle turned by angle degrees; e.g.
      // size 20 at angle 0 gives arms spanning 20 × 10 px around p.
      RotatedRect rect = new RotatedRect(new Point2f((float)p.X, (float)p.Y), new Size2f(size, size * 0.5), (float)angle);
      Point2f[] points = rect.Points();
      Cv2.Line(image, (int)points[0].X, (int)points[0].Y, (int)points[2].X, (int)points[2].Y, color, thickness, LineTypes.AntiAlias);
      Cv2.Line(image, (int)points[1].X, (int)points[1].Y, (int)points[3].X, (int)points[3].Y, color, thickness, LineTypes.AntiAlias);
    }

    public void DrawRectangle(ref Mat image, RotatedRect rect, Scalar color, int thickness = 1)
    {
      Point2f[] points = rect.Points();
      for (int i = 0; i < 4; i++)
      {
        // (i + 1) % 4 closes the outline from corner 3 back to corner 0; no empty-image check is
        // made here.
        Cv2.Line(image, (int)points[i].X, (int)points[i].Y, (int)points[(i + 1) % 4].X, (int)points[(i + 1) % 4].Y, color, thickness, LineTypes.AntiAlias);
      }
    }
  }
}
