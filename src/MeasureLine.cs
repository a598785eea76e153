/*
 * Fits a straight edge along a segment the caller draws. numMeasure evenly spaced points on the
 * segment each serve as the centre of a caliper turned across it. MeasurePos.FindEdgesPts collects
 * the edge points of every caliper, and Cv2.FitLine fits one line through all of them. The
 * returned ends are the perpendicular feet of the given start and end on that fitted line, so the
 * result keeps the span of the input. Each caliper's success goes into mResults in caliper order.
 */
using OpenCvSharp;
using System;
using System.Collections.Generic;
using static DradaZo.Algorithm;

namespace DradaZo
{
  public class MeasureLine
  {
    /// <summary>
    /// 找直线
    /// </summary>
    /// <param name="src">原图</param>
    /// <param name="ptfStart">直线起点</param>
    /// <param name="ptfEnd">直线终点</param>
    /// <param name="threshold">二值化阈值</param>
    /// <param name="select">边缘方式</param>
    /// <param name="translation">边缘方向</param>
    /// <param name="numMeasure">测量线个数</param>
    /// <param name="score">得分</param>
    /// <param name="lineStart">直线起点</param>
    /// <param name="lineEnd">直线终点</param>
    /// <param name="mResults">测量结果</param>
    static public bool FindLine2(Mat src, Point2f ptfStart, Point2f ptfEnd, double len1, double len2, double sigma, int threshold, Translation translation, Selection select, int numMeasure, double score, out Point2f lineStart, out Point2f lineEnd, out List<bool> mResults)
    {
      // The outs are set first so the early return below leaves (0,0) ends and a list with one
      // flag per caliper tried.
      lineStart = new Point2f(0f, 0f);
      lineEnd = new Point2f(0f, 0f);
      mResults = new List<bool>();

      // 等分点作为测量中心，测量方向垂直于直线
      List<Point2f> ptsEquinox = new List<Point2f>();
      Metrology.GetEquinoxPointsOfLine(ptfStart, ptfEnd, numMeasure, out ptsEquinox);
      // Adding 90 degrees turns each caliper across the segment. For example, a segment from (0,0)
      // to (10,0) has angle 0, so every caliper looks along 90 degrees.
      double angle = Metrology.GetAngleVecWithX(ptfStart, ptfEnd) + 90;

      // 对所有的点做边缘检测
      List<Point2f> edgePoints = new List<Point2f>();
      List<Point2f> ptsResult = new List<Point2f>();
      List<double> gradientsResult = new List<double>();
      bool mResult = false;
      for (int i = 0; i < ptsEquinox.Count; i++)
      {
        mResult = MeasurePos.FindEdgesPts(src, ptsEquinox[i], len1, len2, angle, sigma, threshold,
          translation, select, out ptsResult, out gradientsResult);
        if (mResult)
          edgePoints.AddRange(ptsResult);
        mResults.Add(mResult);
      }

      // 最少有效点数
      int ResultNum = Math.Max((int)(score * numMeasure), 2);
      // This counts edge points, not successful calipers, and never asks for fewer than two. Score
      // 0.7 with 10 calipers needs 7 points; score 0.1 with 10 still needs 2. With Selection.All
      // one caliper can add several points.
      if (edgePoints.Count < ResultNum)
        return false;

      // 拟合直线（Huber距离抑制离群点），起点终点取其在拟合直线上的垂足
      Line2D line = Cv2.FitLine(edgePoints, DistanceTypes.Huber, 0, 0.01, 0.01);
      // FitLine gives a point on the line (X1, Y1) and a unit direction (Vx, Vy). Huber weighting
      // keeps a few stray edge points from pulling the line.
      Point2f ptfOnLine = new Point2f((float)line.X1, (float)line.Y1);
      // A second point one unit along the direction lets GetFootPoint take the fitted line as two
      // points.
      Point2f ptfDirection = new Point2f((float)(line.X1 + line.Vx), (float)(line.Y1 + line.Vy));
      lineStart = Metrology.GetFootPoint(ptfStart, ptfOnLine, ptfDirection);
      lineEnd = Metrology.GetFootPoint(ptfEnd, ptfOnLine, ptfDirection);
      return true;
    }
  }
}
