/*
 * Computes plane geometry on OpenCvSharp Point2f values: distances, midpoints, foot points,
 * slopes, angles, line intersections, and evenly spaced points along a segment or around a circle.
 * Most line helpers start from the slope (y1-y2)/(x1-x2), so a vertical line yields an infinite or
 * NaN slope, which GetIntersectionOfLines tests for explicitly. Angles pass through Utility.ToRad
 * and Utility.ToDeg. The last three methods hand the image, region and edge settings to
 * MeasurePos, MeasureLine and MeasureCircle and return what those give back.
 */
using static DradaZo.Algorithm;
using OpenCvSharp;
using System;
using System.Collections.Generic;


namespace DradaZo
{
    /// <summary>
    /// 测量算法接口
    /// </summary>
    public class KMetrology
    {
        public KMetrology()
        {
        }

        /// <summary>
        /// 两点距离
        /// </summary>
        public double GetPPDistance(Point2f p1, Point2f p2)
        {
            // Euclidean distance; (0,0) and (3,4) give 5.
            return Math.Sqrt(Math.Pow(p1.X - p2.X, 2) + Math.Pow(p1.Y - p2.Y, 2));
        }

        public Point2f GetPPCenter(Point2f p1, Point2f p2)
        {
            // Midpoint in float; (1,2) and (3,6) give (2,4).
            return new Point2f((p1.X + p2.X) * 0.5f, (p1.Y + p2.Y) * 0.5f);
        }

        /// <summary>
        /// <para>1、根据给出直线上的两个点坐标，判定是否垂直或水平直线，若是，则交点的另外一个坐标就是非水平或非垂直直线坐标值。</para>
        /// <para>2、若不是垂直或水平直线，则按照常规斜率直线方程联立求解交点。</para>
        /// </summary>
        public Point2f GetFootPoint(Point2f point, Point2f pnt1, Point2f pnt2) //求取垂足坐标
        {
            // Writes the line through pnt1 and pnt2 as Ax + By + C = 0; (0,0) and (2,0) give A =
            // 0, B = -2, C = 0, which is y = 0.
            double A = pnt2.Y - pnt1.Y;
            double B = pnt1.X - pnt2.X;
            double C = pnt2.X * pnt1.Y - pnt1.X * pnt2.Y;
            // Coincident points define no line, so pnt1 itself is returned.
            if (A * A + B * B < 1e-13) //pnt1==pnt2的情形
            {
                return pnt1;
            }
            // A point whose line residual is under 1e-13 counts as on the line and is returned as
            // is.
            if (Math.Abs(A * point.X + B * point.Y + C) < 1e-13)  //point在直线上
            {
                return point;
            }
            // Projects the point onto the line. With (0,0), (2,0) and point (1,5), x = (4*1 - 0 -
            // 0)/4 = 1 and y = (0 + 0 - 0)/4 = 0, giving (1,0).
            double x = (B * B * point.X - A * B * point.Y - A * C) / (A * A + B * B);
            double y = (-A * B * point.X + A * A * point.Y - B * C) / (A * A + B * B);
            return new Point2f() { X = (float)x, Y = (float)y };
        }


        /// <summary>
        /// 线段相交
        /// </summary>
        public bool SegmentLineIntersection(Point2f line1start, Point2f line1end, Point2f line2start, Point2f line2end)
        {
            // The denominator, r and s are built from products of coordinate differences. A
            // denominator within 1e-7 of zero returns false, and true needs both r and s inside
            // [0, 1].
            double denominator = (line1end.X - line1start.X) * (line2start.Y - line2end.Y) -
                (line2start.X - line2end.X) * (line1end.Y - line1start.Y);

            if (denominator > -0.0000001 && denominator < 0.0000001)
                return false;

            double r = ((line2start.X - line1start.X) * (line2start.Y - line2end.Y) -
                (line2start.X - line2end.X) * (line2start.Y - line1start.Y)) / denominator;

            if (r > 1 || r < 0)
                return false;

            double s = ((line1end.X - line1start.X) * (line2start.Y - line1start.Y) -
                (line2start.X - line1start.X) * (line1end.Y - line1start.Y)) / denominator;

            if (s > 1 || s < 0)
                return false;

            return true;
        }

        /// <summary>
        /// 求线段斜率
        /// </summary>
        public double GetLineSlope(Point2f p1, Point2f p2)
        {
            // Floating-point division: equal X values give an infinite slope, or NaN when the
            // points coincide, rather than an exception.
            return (p1.Y - p2.Y) / (p1.X - p2.X);
        }

        /// <summary>
        ///获取直线任意等分点
        /// </summary>
        /// <param name="equinoxNums">等分点数量</param>
        public void GetEquinoxPointsOfLine(Point2f ptdStart, Point2f ptdEnd, int equinoxNums,
            out List<Point2f> equinoxPoints)
        {
            equinoxPoints = new List<Point2f>();
            // Zero divisions returns an empty list.
            if (equinoxNums == 0)
            {
                return;
            }

            float xMove = (ptdEnd.X - ptdStart.X) / equinoxNums;
            float yMove = (ptdEnd.Y - ptdStart.Y) / equinoxNums;

            // Adds equinoxNums points, each i + 0.5 steps from the start. From (0,0) to (10,0) with 4
            // divisions, the step is 2.5 and the points fall at x = 1.25, 3.75, 6.25 and 8.75.
            for (int i = 0; i < equinoxNums; i++)
            {
                float xMoveLen = xMove * (i + 1f / 2);
                float yMoveLen = yMove * (i + 1f / 2);
                equinoxPoints.Add(new Point2f(ptdStart.X + xMoveLen, ptdStart.Y + yMoveLen));
            }
        }

        /// <summary>
        /// 获取直线起点终点
        /// </summary>
        /// <param name="angle">角度</param>
        public void GetEndPointsOfLine(Point2f ptdCenter, double angle, double length,
            out Point2f ptdStart, out Point2f ptdEnd)
        {
            // The start lies half the length back from the center along the angle, and the end
            // mirrors the start through the center; start (2,3) with center (5,5) gives end (8,7).
            ptdStart.X = (float)(ptdCenter.X - Math.Cos(Utility.ToRad(angle)) * 0.5 * length);
            ptdStart.Y = (float)(ptdCenter.Y - Math.Sin(Utility.ToRad(angle)) * 0.5 * length);
            ptdEnd = new Point2f(ptdCenter.X * 2f - ptdStart.X, ptdCenter.Y * 2f - ptdStart.Y);
        }

        /// <summary>
        /// 获取p1 p2 与X轴的方向向量夹角 逆时针旋转为正
        /// </summary>
        /// <param name="p1">原点</param>
        /// <param name="p2">直线上另外一点</param>
        public double GetAngleVecWithX(Point2f p1, Point2f p2)
        {
            // Identical points return -1.
            if (p1 == p2)
            {
                return -1;
            }
            var directionVec = p2 - p1;
            // A vertical direction is handled on its own: +90 when the Y difference is positive,
            // -90 otherwise.
            if (directionVec.X == 0f)
            {
                if (directionVec.Y > 0f)
                {
                    return 90;
                }
                else
                {
                    return -90;
                }
            }
            // The acos argument X²/(X·|v|) reduces to X/|v|, the cosine to the X axis, so acos
            // gives 0 to π. Flipping the sign when p1.Y > p2.Y extends the result to both sides;
            // p2 - p1 = (1,1) gives acos(1/√2).
            double angle = Utility.ToDeg(Math.Acos(Math.Pow(directionVec.X, 2) / (directionVec.X * Math.Sqrt((Math.Pow(directionVec.X, 2) + Math.Pow(directionVec.Y, 2))))));
            if (p1.Y > p2.Y)
            {
                angle = -angle;
            }
            return angle;
        }

        /// <summary>
        /// 求解点到直线的距离
        /// </summary>
        public double GetPointToLineDistance(Point2f p1, double dK, double dB)
        {
            // Distance to y = kx + b is |k·x - y + b| / √(1 + k²); the point (0,5) and the line y
            // = x give 5/√2 ≈ 3.54.
            return Math.Abs(dK * p1.X - p1.Y + dB) / Math.Sqrt(1 + dK * dK);
        }

        /// <summary>
        /// 求解点到直线的距离
        /// </summary>
        /// <param name="pt2f">测量点</param>
        /// <param name="linestartpt">直线起始点</param>
        /// <param name="lineendpt">直线终点</param>
        public double GetPointToLineDistance(Point2f pt2f, Point2f linestartpt, Point2f lineendpt)
        {
            double dline_k = GetLineSlope(linestartpt, lineendpt);
            // A vertical line has an infinite slope, so its distance is the X difference.
            if (double.IsInfinity(dline_k))
                return Math.Abs(pt2f.X - linestartpt.X);
            // Intercept b = y - k·x, taken at the start point.
            double dline_b = linestartpt.Y - dline_k * linestartpt.X;
            return GetPointToLineDistance(pt2f, dline_k, dline_b);
        }

        /// <summary>
        /// 获取直线交点
        /// </summary>
        public Point2f GetIntersectionOfLines(Point2f p1, Point2f p2, Point2f p11, Point2f p22)
        {
            // Equal slopes, or two vertical lines, return (-1, -1) as a marker. An infinite or NaN
            // slope marks a vertical line, whose X is fixed while Y is read from the other line. The
            // lines (0,0)-(2,2) and (0,2)-(2,0) have k = 1, b = 0 and k = -1, b = 2, so x = 2/2 = 1
            // and y = 1.
            double dK1 = (p1.Y - p2.Y) / (p1.X - p2.X);
            double dK2 = (p11.Y - p22.Y) / (p11.X - p22.X);
            if (dK1 == dK2 || double.IsInfinity(dK1) && double.IsInfinity(dK2))
            {
                //平行线段
                return new Point2f(-1, -1);
            }
            else
            {
                Point2f pntResult = new Point2f(0f, 0f);
                if (double.IsInfinity(dK1) || double.IsNaN(dK1))
                {
                    pntResult.X = p1.X;
                    double B2 = p11.Y - dK2 * p11.X;
                    pntResult.Y = (float)(dK2 * pntResult.X + B2);
                }
                else if (double.IsInfinity(dK2) || double.IsNaN(dK2))
                {
                    pntResult.X = p11.X;
                    double B1 = p1.Y - dK1 * p1.X;
                    pntResult.Y = (float)(dK1 * pntResult.X + B1);
                }
                else
                {
                    double B1 = p1.Y - dK1 * p1.X;
                    double B2 = p11.Y - dK2 * p11.X;
                    pntResult.X = (float)((B2 - B1) / (dK1 - dK2));
                    pntResult.Y = (float)((dK1) * pntResult.X + B1);
                }
                return pntResult;
            }
        }

        /// <summary>
        /// 两条直线相交角度
        /// </summary>
        public double GetIntersectAngleOfLines(Point2f p1, Point2f p2, Point2f p11, Point2f p22)
        {
            double dK1 = (p1.Y - p2.Y) / (p1.X - p2.X);
            double dK2 = (p11.Y - p22.Y) / (p11.X - p22.X);

            if (dK1 == dK2)
            {
                return 0;
            }
            else
            {
                // The tangent of the angle between the lines comes from their slopes, and its sign
                // follows the order of the lines. Perpendicular lines make 1 + k1·k2 zero, and the
                // infinite ratio gives atan ±π/2 before ToDeg. A vertical line's infinite slope
                // takes the ratio's limit, 1/k2 or -1/k1.
                double dK = Math.Atan(double.IsInfinity(dK1) ? 1 / dK2 : double.IsInfinity(dK2) ? -1 / dK1 : (dK1 - dK2) / (1 + dK1 * dK2));
                dK = Utility.ToDeg(dK);
                return dK;
            }
        }

        /// <summary>
        /// 直线与X轴夹角
        /// </summary>
        public double GetAngleOfLineAxisX(Point2f p1, Point2f p2)
        {
            // Atan of the slope limits the result to -90..90 degrees, so the two directions along
            // one line give the same value, unlike GetAngleVecWithX.
            return Math.Atan((p2.Y - p1.Y) / (p2.X - p1.X)) * 180 / Math.PI;
        }

        /// <summary>
        /// 直线与X轴夹角
        /// </summary>
        public double GetPhiOfLineAxisX(Point2f p1, Point2f p2)
        {
            // Same as GetAngleOfLineAxisX but in radians, within -π/2..π/2.
            return Math.Atan((p2.Y - p1.Y) / (p2.X - p1.X));
        }

        /// <summary>
        /// 获取圆周等分的切点
        /// </summary>
        /// <param name="ptdCnt">圆心</param>
        /// <param name="radius">半径</param>
        /// <param name="equinoxNum">等分数量</param>
        /// <param name="equinoxAngles">等分的角度</param>
        /// <param name="equinoxPoints">等分的坐标</param>
        public void GetEquinoxPointsOfCircle(Point2f ptdCnt, double radius, int equinoxNum,
            out List<double> equinoxAngles, out List<Point2f> equinoxPoints)
        {
            equinoxPoints = new List<Point2f>();
            equinoxAngles = new List<double>();

            // Fewer than three divisions returns two empty lists.
            if (equinoxNum < 3)
            {
                return;
            }
            double equinoxAngle = 360.0 / equinoxNum;
            //坐标
            float xCoordinate = 0;
            float yCoordinate = 0;
            for (int i = 0; i < equinoxNum; i++)
            {
                //角度
                double dAngle = equinoxAngle * i;
                // Angles above 180 are stored as negatives; 4 divisions give 0, 90, 180, -90.
                if (dAngle > 180)
                    dAngle -= 360;
                equinoxAngles.Add(dAngle);

                // Each point is center + radius·(cos, sin) of the stored angle.
                double arc = Utility.ToRad(dAngle);
                xCoordinate = (float)(ptdCnt.X + Math.Cos(arc) * radius);
                yCoordinate = (float)(ptdCnt.Y + Math.Sin(arc) * radius);
                equinoxPoints.Add(new Point2f(xCoordinate, yCoordinate));
            }
        }

        /// <summary>
        /// 查找有效边缘点
        /// </summary>
        public bool FindEdgePts(Mat src, Point2f ptfCnt, double length1, double length2, double angle, double sigma, int threshold, Translation translation, Selection select, out List<Point2f> edgePts)
        {
            // edgePts comes straight from MeasurePos.MeasurePoint, and true is returned whatever
            // it finds.
            MeasurePos.MeasurePoint(src, ptfCnt, length1, length2, angle, sigma, threshold, translation, select, out edgePts, out _);
            return true;
        }

        /// <summary>
        /// 量测直线
        /// </summary>
        public bool FindLine(Mat src, Point2f ptfStart, Point2f ptfEnd, double len1, double len2, double sigma, int threshold, Translation translation, Selection select, int numMeasure, double score,
            out Point2f lineStart, out Point2f lineEnd, out List<bool> mResults)
        {
            // Passes every setting unchanged to MeasureLine.FindLine2 and returns its result and
            // outputs.
            return MeasureLine.FindLine2(src, ptfStart, ptfEnd, len1, len2, sigma, threshold, translation, select, numMeasure, score,
                            out lineStart, out lineEnd, out mResults);
        }

        /// <summary>
        /// 量测圆弧
        /// </summary>
        public bool FindCircle(Mat src, Point2f ptfCnt, double radius, double len1, double len2, double sigma, int threshold, Translation translation, Selection select, int numMeasure, double score,
            out Point2f circleCnt, out double circleRadius, out List<bool> mResults)
        {
            // Passes every setting unchanged to MeasureCircle.FindCircle and returns its result
            // and outputs.
            return MeasureCircle.FindCircle(src, ptfCnt, radius, len1, len2, sigma, threshold, translation, select, numMeasure, score,
                out circleCnt, out circleRadius, out mResults);
        }
    }
}
