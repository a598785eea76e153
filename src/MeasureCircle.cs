/*
 * Locates a circle near an expected center and radius by edge measurement and fitting. FindCircle
 * spaces numMeasure measuring positions around the expected circle, runs MeasurePos.FindEdgesPts
 * at each and pools the edge points found. RansacCircleFilter scores three-point circles against
 * that pool and reports the points lying off the best one; FindCircle deletes them and, if enough
 * remain, fits the rest with CircleFitLeast. CircleFitHyper is a separate moment-based fit with
 * the same outputs.
 */
using OpenCvSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using static DradaZo.Algorithm;

namespace DradaZo
{
  public class MeasureCircle
  {
    /// <summary>
    /// RANSAC算法实现对圆的离群点的筛选
    /// </summary>
    /// <param name="points">点集</param>
    /// <param name="sigma">阈值</param>
    /// <param name="exceptPoints">离群点</param>
    static void RansacCircleFilter(List<Point2f> points, ref List<Point2f> exceptPoints, double sigma = 1)
    {
      // exceptPoints is only replaced once a candidate is scored, so with fewer than three points
      // the caller's list is returned untouched.
      int pointsNum = points.Count;

      // 拟合圆线性方程需要至少3个点
      if (pointsNum < 3) return;

      // 生成随机数
      RNG rng = new RNG(0xffffffff);

      // 当前最优值
      double bestValue = -1;

      // 当前离群点集
      List<Point2f> tempExceptionPoints = new List<Point2f>();

      // 迭代次数
      int nIters = (int)(Math.Log(1 - 0.99) / Math.Log(1 - 1.0 / pointsNum));

      // Iterations = log(0.01)/log(1 − 1/n) truncated; e.g. n = 100 gives 458 and n = 3 gives 11.
      // The fixed RNG seed makes sampling repeat for the same input.
      for (int n = 0; n < nIters; n++)
      {
        // 步骤一：随机选取样本
        int sampleP1 = 0, sampleP2 = 0, sampleP3 = 0;
        Point2f pts1 = new Point2f(0f, 0f), pts2 = new Point2f(0f, 0f), pts3 = new Point2f(0f, 0f);
        // Redraws until the indices differ and pts1's Y differs from both others, so neither chord
        // through pts1 is horizontal.
        while (true)
        {
          sampleP1 = rng.Uniform(0, pointsNum);
          sampleP2 = rng.Uniform(0, pointsNum);
          sampleP3 = rng.Uniform(0, pointsNum);
          // 三个点不能相同
          if (sampleP1 != sampleP2 && sampleP1 != sampleP3 && sampleP2 != sampleP3
            && points[sampleP1].Y != points[sampleP2].Y && points[sampleP1].Y != points[sampleP3].Y)
            break;
        }
        pts1 = points[sampleP1];
        pts2 = points[sampleP2];
        pts3 = points[sampleP3];

        // 求中垂线交点，即圆心
        Point2f pts12 = Metrology.GetPPCenter(pts1, pts2);
        // pts1，pts2中垂线斜率
        double k12 = -1.0 / Metrology.GetLineSlope(pts1, pts2);
        // pts1，pts2中垂线方程（y=kx+b）
        double b12 = pts12.Y - k12 * pts12.X;

        Point2f pts13 = Metrology.GetPPCenter(pts1, pts3);
        double k13 = -1.0 / Metrology.GetLineSlope(pts1, pts3);
        double b13 = pts13.Y - k13 * pts13.X;

        // 中垂线交点
        Point2f circleCpt = new Point2f(0f, 0f);
        // Equating y = k12·x + b12 and y = k13·x + b13 gives this x; e.g. k12 = 1, b12 = 0, k13 =
        // −1, b13 = 2 gives center (1, 1).
        circleCpt.X = (float)((b13 - b12) / (k12 - k13));
        circleCpt.Y = (float)(k12 * circleCpt.X + b12);

        // 半径
        double circleR = Metrology.GetPPDistance(circleCpt, pts1);

        // 步骤二：统计阈值内的点
        double inliers = 0;
        // A point is an inlier when its distance from the center is within sigma of the radius;
        // every other point is listed as an outlier of this candidate.
        tempExceptionPoints.Clear();
        for (int i = 0; i < pointsNum; i++)
        {
          // 计算距离范围
          double err = circleR - Metrology.GetPPDistance(points[i], circleCpt);
          // 是否在阈值范围内
          if (Math.Abs(err) < sigma)
            inliers++;
          else
            tempExceptionPoints.Add(points[i]);
        }

        // 步骤三：判断是否要更新
        if (inliers > bestValue)
        {
          // Strictly greater, so ties keep the earlier candidate, and bestValue = −1 makes the
          // first one always stored. The copy is needed because tempExceptionPoints is cleared on
          // the next pass.
          bestValue = inliers;
          // 更新离群点集
          exceptPoints = new List<Point2f>(tempExceptionPoints);
        }
      }
    }

    /// <summary>
    /// 完全拟合，速度更快，精度更高
    /// </summary>
    /// <param name="points">点集</param>
    /// <param name="ptfCnt">圆心</param>
    /// <param name="radius">半径</param>
    static void CircleFitHyper(List<Point2f> points, out Point2f ptfCnt, out double radius)
    {
      ptfCnt = default;
      radius = 0;
      int IterationsNumber = 99;
      float Xav, Yav;
      double Xi, Yi, Zi;
      double Mxy = 0.0;
      double Mxx = 0.0;
      double Myy = 0.0;
      double Mxz = 0.0;
      double Myz = 0.0;
      double Mzz = 0.0;
      double A2, A1, A0, A22;
      double Dy, xnew, ynew;
      double oldg = 0.0;
      double Det;

      //Compute X-av, Y-av
      Xav = points.Average(x => x.X);
      Yav = points.Average(y => y.Y);
      // Average runs before this check, so an empty list throws InvalidOperationException; one or
      // two points return a zero center and radius.
      if (points.Count < 3) return;
      //Compute Mxx, Myy, Mxy, Mxz, Myz, Mzz
      for (int i = 0; i < points.Count; i++)
      {
        // Coordinates are taken relative to the centroid with Zi = x² + y²; the sums become mean
        // moments after the loop.
        Xi = points[i].X - Xav;
        Yi = points[i].Y - Yav;
        Zi = Xi * Xi + Yi * Yi;
        Mxy = Mxy + Xi * Yi;
        Mxx = Mxx + Xi * Xi;
        Myy = Myy + Yi * Yi;
        Mxz = Mxz + Xi * Zi;
        Myz = Myz + Yi * Zi;
        Mzz = Mzz + Zi * Zi;
      }

      Mxy /= points.Count;
      Mxx /= points.Count;
      Myy /= points.Count;
      Mxz /= points.Count;
      Myz /= points.Count;
      Mzz /= points.Count;

      //Computing coefficients A best fit to hyperbola close to parabola
      double Mz = Mxx + Myy;
      double CovXY = Mxx * Myy - Mxy * Mxy;
      double VarZ = Mzz - Mz * Mz;
      A2 = 4.0 * CovXY - 3.0 * Mz * Mz - Mzz;
      A1 = VarZ * Mz + 4.0 * CovXY * Mz - Mxz * Mxz - Myz * Myz;
      A0 = Mxz * (Mxz * Myy - Myz * Mxy) + Myz * (Myz * Mxx - Mxz * Mxy) - VarZ * CovXY;
      A22 = A2 + A2;
      Dy = A0;
      oldg = 0.0;
      // Newton's method from g = 0 on P(g) = A0 + A1·g + A2·g² + 4·g⁴, whose derivative is Dx. It
      // stops after 99 steps, on a step that leaves g unchanged or is not finite, or when |P|
      // stops shrinking; oldg keeps the last accepted g.
      for (int i = 0; i < IterationsNumber; i++)
      {
        double Dx = A1 + oldg * (A22 + 16.0 * oldg * oldg);
        xnew = oldg - Dy / Dx;
        if ((xnew == oldg) || double.IsInfinity(xnew) || double.IsNaN(xnew)) break;
        ynew = A0 + xnew * (A1 + xnew * (A2 + 4.0 * xnew * xnew));
        if (Math.Abs(ynew) >= Math.Abs(Dy)) break;
        oldg = xnew;
        Dy = ynew;
      }

      //compute parameters of found parameters
      Det = oldg * oldg - oldg * Mz + CovXY;
      // The root g yields the center offset from the centroid through a 2×2 system with
      // determinant Det; the offset is added back and the radius is √(X² + Y² + Mz − 2g).
      double X = (Mxz * (Myy - oldg) - Myz * Mxy) / (Det * 2);
      double Y = (Myz * (Mxx - oldg) - Mxz * Mxy) / (Det * 2);
      ptfCnt.X = (float)(X + Xav);
      ptfCnt.Y = (float)(Y + Yav);
      radius = Math.Sqrt(X * X + Y * Y + Mz - oldg - oldg);
    }

    //最小二乘法，非精确拟合
    static bool CircleFitLeast(List<Point2f> points, out Point2f ptfCnt, out double radius)
    {
      ptfCnt = default;
      radius = 0;
      if (points.Count < 3)
        return false;
      double sumX = 0.0;
      double sumY = 0.0;
      double sumX2 = 0.0;
      double sumY2 = 0.0;
      double sumX3 = 0.0;
      double sumY3 = 0.0;
      double sumXY = 0.0;
      double sumXY2 = 0.0;
      double sumX2Y = 0.0;
      for (int i = 0; i < points.Count; i++)
      {
        sumX += points[i].X;
        sumY += points[i].Y;
        sumX2 += points[i].X * points[i].X;
        sumY2 += points[i].Y * points[i].Y;
        sumX3 += points[i].X * points[i].X * points[i].X;
        sumY3 += points[i].Y * points[i].Y * points[i].Y;
        sumXY += points[i].X * points[i].Y;
        sumXY2 += points[i].X * points[i].Y * points[i].Y;
        sumX2Y += points[i].X * points[i].X * points[i].Y;
      }
      // Least-squares fit of x² + y² + a·x + b·y + c = 0: C, D, G and E, H form the normal
      // equations for a and b, with c solved from the sums afterwards.
      double C = points.Count * sumX2 - sumX * sumX;
      double D = points.Count * sumXY - sumX * sumY;
      double E = points.Count * sumX3 + points.Count * sumXY2 - (sumX2 + sumY2) * sumX;
      double G = points.Count * sumY2 - sumY * sumY;
      double H = points.Count * sumX2Y + points.Count * sumY3 - (sumX2 + sumY2) * sumY;

      double a = (H * D - E * G) / (C * G - D * D);
      double b = (H * C - E * D) / (D * D - G * C);
      double c = -(a * sumX + b * sumY + sumX2 + sumY2) / points.Count;
      // Center (−a/2, −b/2), radius √(a² + b² − 4c)/2; e.g. (1,0), (0,1), (−1,0), (0,−1) give C =
      // G = 8, D = E = H = 0, so a = b = 0, c = −1, a unit circle at the origin.
      ptfCnt.X = (float)(a / -2);
      ptfCnt.Y = (float)(b / -2);
      radius = (Math.Sqrt(a * a + b * b - 4 * c)) / 2;
      return true;
    }

    /// <summary>
    /// 找圆
    /// </summary>
    /// <param name="src">原图</param>  
    /// <param name="threshold">二值化阈值</param>  
    /// <param name="select">边缘方式</param>  
    /// <param name="translation">边缘方向</param> 
    /// <param name="numMeasure">测量线个数</param> 
    /// <param name="score">得分</param> 
    /// <param name="ptfCnt">圆心</param>
    /// <param name="radius">半径</param>
    /// <param name="circleCnt">圆心</param>
    /// <param name="circleRadius">半径</param>
    /// <param name="mResults">测量结果</param>
    static public bool FindCircle(Mat src, Point2f ptfCnt, double radius, double len1, double len2, double sigma, int threshold, Translation translation, Selection select, int numMeasure, double score, out Point2f circleCnt, out double circleRadius, out List<bool> mResults)
    {
      // Outputs start at zero; mResults gets one entry per measuring position, in order.
      circleCnt = new Point2f(0f, 0f);
      circleRadius = 0;
      mResults = new List<bool>();

      // 掩膜
      RotatedRect rotatedRect = new RotatedRect(ptfCnt, new Size2f((float)(radius * 2 + len1 + 10), (float)(radius * 2 + len1 + 10)), 0);
      // The mask is an axis-aligned square of side 2·radius + len1 + 10 around ptfCnt; e.g. radius
      // 50 and len1 20 give 130 px.
      Point2f[] rotatedPoints = rotatedRect.Points();
      using Mat mask = new Mat(src.Size(), MatType.CV_8UC1);
      Point[] pointsroi = new Point[]{new Point(rotatedPoints[0].X, rotatedPoints[0].Y),
            new Point(rotatedPoints[1].X, rotatedPoints[1].Y),
            new Point(rotatedPoints[2].X, rotatedPoints[2].Y),
            new Point(rotatedPoints[3].X, rotatedPoints[3].Y)};
      Point[][] contours = new Point[][] { pointsroi };
      Cv2.FillPoly(mask, contours, new Scalar(255, 255, 255), LineTypes.Link8);
      using Mat roiImage = new Mat();
      Cv2.BitwiseAnd(src, src, roiImage, mask);

      // 找到固定个点的坐标及角度信息
      List<Point2f> ptsEquinox = new List<Point2f>();
      List<double> angleList = new List<double>();
      Metrology.GetEquinoxPointsOfCircle(ptfCnt, radius, numMeasure, out angleList, out ptsEquinox);

      // 对所有的点做边缘检测
      List<Point2f> edgePoints = new List<Point2f>();
      List<Point2f> ptsResult = new List<Point2f>();
      List<double> gradientsResult = new List<double>();
      bool mResult = false;
      for (int i = 0; i < ptsEquinox.Count; i++)
      {
        mResult = MeasurePos.FindEdgesPts(src, ptsEquinox[i], len1, len2, angleList[i], sigma, threshold,
          translation, select, out ptsResult, out gradientsResult);
        // A position may add several edge points; a failed one adds none but is still recorded as
        // false.
        if (mResult)
          edgePoints.AddRange(ptsResult);
        mResults.Add(mResult);
      }

      // 最少有效点数
      int ResultNum = (int)(score * numMeasure);
      // score × numMeasure truncated, at least 3; e.g. 0.7 × 36 requires 25. It is compared with
      // the pooled point count, not with successful positions.
      ResultNum = Math.Max(ResultNum, 3);

      // 阈值系数
      double scale = src.Width / 1500.0;
      // RANSAC tolerance in pixels grows with width above 1500: width 3000 gives 2.0, narrower
      // images use 1.
      scale = Math.Max(scale, 1);

      // ransac滤除外点
      List<Point2f> exceptionPoints = new List<Point2f>();
      if (edgePoints.Count > 0)
        RansacCircleFilter(edgePoints, ref exceptionPoints, scale);

      // 剔除外点
      foreach (Point2f p in exceptionPoints)
      {
        // Each entry removes the first exactly equal point; duplicated edge points appear as
        // separate entries, so every copy goes.
        int i = 0;
        while (i < edgePoints.Count)
        {
          if (p == edgePoints[i])
          {
            edgePoints.RemoveAt(i);
            break;
          }
          i++;
        }
      }
      if (edgePoints.Count < ResultNum)
        return false;
      // 拟合圆
      return CircleFitLeast(edgePoints, out circleCnt, out circleRadius);
    }
  }
}
