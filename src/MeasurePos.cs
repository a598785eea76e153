/*
 * Finds sub-pixel edge points along a rotated rectangular sampling region of an image, using two
 * separate static pipelines that share no state. FindEdgesPts copies the image, rotates and crops
 * the region into an upright strip, blurs it along its length, averages each column into one row
 * and takes a central-difference gradient. GetEdgePoint then thresholds, filters and selects
 * points and maps their column positions back to image coordinates. MeasurePoint instead samples a
 * rotated integer grid, averages each cross-section, differences neighbouring averages, drops
 * nearby opposite-sign pairs and selects by polarity and Selection. Each pipeline's steps must run
 * in the order called because each consumes the previous step's outputs.
 */
using System;
using System.Collections.Generic;
using OpenCvSharp;

namespace DradaZo
{
    public class MeasurePos
    {
        /// <summary>
        /// Does nothing: the class declares no fields, and every other member is static.
        /// </summary>
        public void Dispose()
        {

        }
        /// <summary>
        /// 获取采样路径旋转图像
        /// </summary>
        /// <param name="image">输入图像矩阵</param>
        /// <param name="length1">采样区域长度1</param>
        /// <param name="length2">采样区域长度2</param>
        /// <param name="angle">采样区域角度(0-90)</param>
        /// <param name="ptdCnt">采样区域中心点</param>
        private static void GetProfileMat(ref Mat image, double length1, double length2, double angle, Point2f ptdCnt)
        {
            // Works in place on image, which FindEdgesPts passes as its private copy.
            if (image.Empty()) return;
            // Conversion assumes BGR order for multichannel input.
            if (image.Channels() > 1) Cv2.CvtColor(image, image, ColorConversionCodes.BGR2GRAY);
            using Mat rotM = Cv2.GetRotationMatrix2D(ptdCnt, -angle, 1);	//计算二维旋转的仿射矩阵
            // With WarpInverseMap each output pixel reads the source at rotM times its position,
            // so the region becomes axis-aligned while the image keeps its size; source positions
            // that fall outside become 0 under OpenCV's default constant border.
            Cv2.WarpAffine(image, image, rotM, image.Size(), InterpolationFlags.Cubic | InterpolationFlags.WarpInverseMap);	//通过上一步长的仿射矩阵对原始图像进行仿射变换，获取旋转矫正过的图像
            // The rotation is about ptdCnt, so multiplying the homogeneous center by rotM gives
            // back the same coordinates: the region's center stays put in the rotated image.
            double[,] pts = { { ptdCnt.X }, { ptdCnt.Y }, { 1 } };
            using Mat ptsMat = rotM * Mat.FromPixelData(3, 1, MatType.CV_64FC1, pts);
            double pt_X = ptsMat.At<double>(0, 0);
            double pt_Y = ptsMat.At<double>(1, 0);
            // Under the inverse map, output (u, v) reads from (u + pt_X - length1/2, v + pt_Y -
            // length2/2). Example: center (100, 50), length1 40, length2 10 makes output (0, 0)
            // read rotated pixel (80, 45), so the center lands mid-strip.
            double[,] srcTri = { { 1, 0, pt_X - length1 * 0.5 }, { 0, 1, pt_Y - length2 * 0.5 } };//平移，长距离时需变小
            using Mat shiftM = Mat.FromPixelData(2, 3, MatType.CV_64FC1, srcTri); //变换矩阵
            // The output is a length1-wide, length2-high strip: columns run along the measuring
            // direction, rows across it.
            Cv2.WarpAffine(image, image, shiftM, new OpenCvSharp.Size(length1, length2), InterpolationFlags.Cubic | InterpolationFlags.WarpInverseMap);	//通过上一步长的仿射矩阵对原始图像进行仿射变换，获取旋转矫正过的图像
        }
        /// <summary>
        /// 通过一阶高斯核对采样矩阵进行滤波
        /// </summary>
        /// <param name="image">采样矩阵</param>
        /// <param name="sigma">标准差用于调整滤波权度 
        /// 数值越大权值越高滤波程度越大</param>
        private static void FilterMat(ref Mat image, double sigma)
        {
            if (image.Empty())
                return;
            if (image.Channels() > 1)
            {
                Cv2.CvtColor(image, image, ColorConversionCodes.BGR2GRAY);
            }
            // Kernel size (0, 1) makes OpenCV derive the kernel width from sigma and use a height
            // of 1, so smoothing runs only along the strip's columns. Noise is reduced along the
            // measuring direction without mixing rows.
            Cv2.GaussianBlur(image, image, new OpenCvSharp.Size(0, 1), sigma, 0, BorderTypes.Reflect101);
        }
        /// <summary>
        /// 根据一阶高斯滤波核对滤波后的矩阵 
        /// 求取每个像素点的梯度值
        /// </summary>
        /// <param name="image">采样滤波矩阵</param>
        /// <param name="sigma">标准差用于调整滤波权度 
        /// 数值越大权值越高滤波程度越大</param>
        /// <returns>梯度矩阵</returns>
        private static void GetGradientMat(ref Mat image, double sigma)
        {
            if (image.Empty())
                return;
            if (image.Channels() > 1)
            {
                Cv2.CvtColor(image, image, ColorConversionCodes.BGR2GRAY);
            }
            // Averages each column over all rows into a single CV_64F row, so every later step
            // sees one value per position along length1.
            Cv2.Reduce(image, image, ReduceDimension.Row, ReduceTypes.Avg, (int)MatType.CV_64FC1);   //按列求均值
            // ksize 1 uses the plain [-1 0 1] kernel: value i becomes average[i+1] minus
            // average[i-1], with reflected borders.
            Cv2.Sobel(image, image, MatType.CV_64FC1, 1, 0, 1, 1, 0, BorderTypes.Reflect101);//求行像素梯度 一阶高斯卷积核
            // Scales every gradient by sigma·√(2π). FindEdgesPts scales its threshold by the same
            // factor, so a gradient passes about as it would unscaled. The difference is that the
            // scaled threshold is truncated to an int.
            image = sigma * Math.Sqrt(2 * Math.PI) * image;//标准化边缘的真实梯度
        }
        /// <summary>
        /// 根据梯度矩阵求得亚像素等级的边缘点
        /// </summary>
        /// <param name="image">一阶高斯滤波核对滤波后的矩阵 // </param>
        /// <param name="threshold">像素梯度阈值
        /// 阈值越大提取梯度越明显的像素点</param>
        /// <param name="translation">设置像素梯度变化结果</param>
        /// <param name="select">查找边缘结果</param>
        /// <param name="ptdStart">采样区域线段起始坐标</param>
        /// <param name="ptdEnd">采样区域线段终点坐标</param>
        /// <param name="angle">采样区域旋转角度</param>
        /// <returns>亚像素等级的边缘点集坐标</returns>
        private static unsafe void GetEdgePoint(Mat image, int threshold, Translation translation, Selection select, Point2f ptdStart, Point2f ptdEnd, double angle, out List<Point2f> edgePts, out List<double> gradients)
        {
            // Outputs are created before the empty check so callers always receive non-null lists.
            edgePts = new List<Point2f>();
            gradients = new List<double>();
            List<Point2f> candidatePts = new List<Point2f>();//当前梯度中的边缘点
            if (image.Empty())
                return;
            if (image.Channels() > 1)
            {
                Cv2.CvtColor(image, image, ColorConversionCodes.BGR2GRAY);
            }
            // Reads only row 0. This relies on image being the single CV_64F row produced by
            // GetGradientMat.
            IntPtr ptr = image.Ptr(0);
            unsafe
            {
                double* p = (double*)ptr.ToPointer();
                candidatePts.Clear();
                edgePts.Clear();
                //首先过滤掉绝对值比阈值小的点
                for (int ii = 0; ii < image.Cols; ii++)
                {
                    // Each candidate packs the column index into X and the signed gradient into Y.
                    double grade = Math.Abs(p[ii]);
                    if (grade >= threshold)
                        candidatePts.Add(new Point2f(ii, (float)p[ii]));
                }
                int k = 0;
                //仅保留边缘像素梯度为正或为负的像素点
                if (translation == Translation.Positive)
                {
                    while (k < candidatePts.Count)
                    {
                        if (candidatePts[k].Y <= 0)
                            candidatePts.RemoveAt(k);
                        else
                            k++;
                    }

                }
                else if (translation == Translation.Negative)
                {
                    while (k < candidatePts.Count)
                    {
                        if (candidatePts[k].Y > 0)
                            candidatePts.RemoveAt(k);
                        else
                            k++;
                    }
                }
                // Returning here leaves both outputs empty, which FindEdgesPts reports as false.
                if (candidatePts.Count == 0)
                {
                    return;
                }
                //保留满足查找边缘条件的像素点
                if (select == Selection.First)                  //第一个满足的像素点
                {
                    // Candidates are in ascending column order, so First keeps the lowest column
                    // and Last the highest. If select matches none of the branches, every
                    // candidate is kept.
                    candidatePts.RemoveRange(1, candidatePts.Count - 1);
                }
                else if (select == Selection.Last)              //最后一个满足的像素点
                {
                    candidatePts.RemoveRange(0, candidatePts.Count - 1);
                }
                else if (select == Selection.Strongest)         //梯度的绝对值最大的像素点
                {
                    Point2f ptdMaxGradient = new Point2f(0, 0);
                    double gradientMax = 0;
                    foreach (Point2f ptd in candidatePts)
                    {
                        // The >= comparison lets a later candidate with an equal magnitude replace
                        // an earlier one, so ties resolve to the highest column.
                        if (Math.Abs(ptd.Y) >= gradientMax)
                        {
                            ptdMaxGradient = ptd;
                            gradientMax = Math.Abs(ptd.Y);
                        }
                    }
                    candidatePts.Clear();
                    candidatePts.Add(ptdMaxGradient);
                }
                else if (select == Selection.Weakest)           //梯度的绝对值最小的像素点
                {
                    // 1E+008 acts as a starting minimum larger than any expected gradient. Y then
                    // stores the absolute value, so the gradient reported for Weakest is
                    // non-negative and ties go to the later column.
                    Point2f ptdMinGradient = new Point2f(0, 1E+008f);
                    foreach (Point2f ptd in candidatePts)
                    {
                        if (Math.Abs(ptd.Y) <= ptdMinGradient.Y)
                        {
                            ptdMinGradient.Y = (float)Math.Abs(ptd.Y);
                            ptdMinGradient.X = ptd.X;
                        }
                    }
                    candidatePts.Clear();
                    candidatePts.Add(ptdMinGradient);
                }
                //由于在旋转过的图像中寻找到的边缘点，需进一步得到未旋转前实际的边缘点坐标。
                float x = 0;
                float y = 0;
                // Uses the measuring line through ptdStart and ptdEnd to turn a profile column
                // back into original image coordinates.
                double slope = Algorithm.Metrology.GetLineSlope(ptdStart, ptdEnd);
                double intercept = ptdStart.Y - slope * ptdStart.X;
                double rad = Algorithm.Utility.ToRad(angle);
                foreach (Point2f ptd in candidatePts)//计算每个边缘点位置
                {
                    // For an infinite slope, x stays at the start and the column index advances y
                    // by sin(angle) per step.
                    if (double.IsInfinity(slope))//垂线
                    {
                        x = ptdStart.X;
                        y = (float)(ptdStart.Y + Math.Sin(rad) * ptd.X);
                    }
                    else // 非垂线
                    {
                        // The column index is treated as a distance from ptdStart along the line,
                        // and y follows the line equation. Example: start (80, 50), angle 0 and
                        // column 12 give slope 0 and the point (92, 50).
                        x = (float)(ptdStart.X + ptd.X * Math.Cos(rad));
                        y = (float)(slope * x + intercept);
                    }
                    edgePts.Add(new Point2f(x, y));
                    // gradients stays index-aligned with edgePts.
                    gradients.Add(ptd.Y);
                }
            }
        }
        /// <summary>
        /// 在矩形区域内查找边缘
        /// </summary>
        /// <param name="image">输入图像矩阵</param>
        /// <param name="ptCnt">采样区域中心点坐标</param>
        /// <param name="length1">采样区域大小</param>
        /// <param name="length2">采样区域大小</param>
        /// <param name="angle">采样区域旋转角度</param>
        /// <param name="sigma">一阶高斯算子标准差用于调整权重 
        /// 数值越大权值越高滤波程度越大</param>
        /// <param name="threshold">像素梯度阈值  
        /// 阈值越大提取梯度越明显的像素点</param>
        /// <param name="translation">像素梯度变化结果</param>
        /// <param name="select">查找边缘结果</param>
        /// <param name="edgePtds">边缘点集合</param>
        /// <param name="gradients">边缘梯度集合</param>
        /// <returns>是否将会成功 true or false</returns>
        public static bool FindEdgesPts(Mat image, Point2f ptCnt, double length1, double length2, double angle, double sigma, int threshold, Translation translation, Selection select,
                                        out List<Point2f> edgePtds, out List<double> gradients)
        {
            edgePtds = new List<Point2f>();
            gradients = new List<double>();
            // Every later step overwrites src in place, so this copy keeps the caller's image
            // unchanged.
            Mat src = new Mat();//clone一份图片
            // Any exception is swallowed; the result then depends on whatever edgePtds holds when
            // it occurs.
            try
            {
                if (image.Empty())
                    return false;
                image.CopyTo(src);
                if (src.Channels() > 1)
                {
                    Cv2.CvtColor(src, src, ColorConversionCodes.BGR2GRAY);
                }
                Point2f ptStart; Point2f ptEnd;
                // Example: threshold 10 and sigma 1 give (int)(10 × 2.5066) = 25. A raw central
                // difference of 10 scales to about 25.07, so it still passes.
                int filterThreshold = (int)(threshold * (sigma * Math.Sqrt(2 * Math.PI)));//过滤掉边缘点过于相邻的点
                Algorithm.Metrology.GetEndPointsOfLine(ptCnt, angle, length1, out ptStart, out ptEnd);
                // The order matters: crop the rotated strip, blur it along its length, collapse it
                // to one gradient row, then pick edges. Each step consumes the previous result.
                GetProfileMat(ref src, length1, length2, angle, ptCnt);//图像旋转矫正.根据线段信息获取线段区域图像剪影
                FilterMat(ref src, sigma);//图像滤波降噪-高斯卷积核滤波
                GetGradientMat(ref src, sigma);//获取真实梯度值
                GetEdgePoint(src, filterThreshold, translation, select, ptStart, ptEnd, angle, out edgePtds, out gradients);
            }
            catch
            {
            }
            src.Dispose();
            // Success means at least one edge point survived thresholding, polarity and selection.
            return edgePtds.Count > 0;
        }
        #region

        /// <summary>
        /// Builds an integer grid of (2·⌊length1/2⌋+1) × (2·⌊length2/2⌋+1) points rotated by angle
        /// about cntpt2f. It also buckets point indices by the truncated image row they fall in, so
        /// pixel reads can go row by row.
        /// </summary>
        private static void GetCaliperPoints(Point2f cntpt2f, double length1, double length2, double angle, out int miny, out int maxy, out List<Point2f> pt2fs, out List<int>[] sortx)
        {
            miny = 0; maxy = 0;
            // Defaults are set before the try so that a caught exception still leaves non-null
            // outputs.
            pt2fs = new List<Point2f>(); sortx = new List<int>[0];
            try
            {
                int len1div2; int len2div2;
                int xx0 = 0, yy0 = 0;
                int xx1 = 0, yy1 = 0;
                int xx2 = 0, yy2 = 0;
                double rad, cosValue, sinValue;
                double cntX, cntY, cornerY0, cornerY1, ptX, ptY;

                int countx = 0;
                int row = 0;
                len1div2 = (int)(length1 / 2);
                len2div2 = (int)(length2 / 2);
                // Negating the angle makes ptY = sin(angle)·x + cos(angle)·y + cntY in the
                // formulas below.
                rad = Math.PI * (0 - angle) / 180;
                cosValue = Math.Cos(rad);
                sinValue = Math.Sin(rad);
                cntX = cntpt2f.X;
                cntY = cntpt2f.Y;
                // i,j为四个矩形顶点的坐标
                if (angle > 0 && angle <= 90)
                {
                    xx0 = -len1div2; yy0 = -len2div2;
                    xx1 = len1div2; yy1 = len2div2;
                }
                else if (angle > 90 && angle <= 180)
                {
                    xx0 = -len1div2; yy0 = len2div2;
                    xx1 = len1div2; yy1 = -len2div2;
                }
                else if (angle > -180 && angle <= -90 || angle > 180 && angle <= 270)
                {
                    xx0 = len1div2; yy0 = len2div2;
                    xx1 = -len1div2; yy1 = -len2div2;
                }
                else if (angle > -90 && angle <= 0 || angle > 270 && angle <= 360)
                {
                    xx0 = len1div2; yy0 = -len2div2;
                    xx1 = -len1div2; yy1 = len2div2;
                }
                //计算出矩阵在原图像中的顶点坐标（输出顶点就是矩形！）
                cornerY0 = -sinValue * xx0 + cosValue * yy0 + cntY;
                cornerY1 = -sinValue * xx1 + cosValue * yy1 + cntY;
                // Truncation here matches the (int)ptY used for each point below, so row indices
                // measured from miny line up with these bounds.
                miny = (int)cornerY0;
                maxy = (int)cornerY1;
                //得到行数
                int nump = maxy - miny + 1;
                sortx = new List<int>[nump];
                for (int k = 0; k < nump; k++)
                {
                    sortx[k] = new List<int>();
                }
                //求出矩形中每个点的坐标
                countx = 0;
                // Points are added with the length1 offset in the outer loop and the length2
                // offset in the inner loop. Point i·len2count + j is therefore cross-section i,
                // sample j, which CalculateGradient depends on.
                for (xx2 = -len1div2; xx2 <= len1div2; xx2++)
                {
                    for (yy2 = -len2div2; yy2 <= len2div2; yy2++)
                    {
                        ptX = cosValue * xx2 + sinValue * yy2 + cntX;
                        ptY = -sinValue * xx2 + cosValue * yy2 + cntY;
                        pt2fs.Add(new Point2f((float)ptX, (float)ptY));//加入列表
                        row = (int)ptY - miny;
                        // sortx[row] lists the indices into pt2fs whose truncated y equals miny +
                        // row.
                        sortx[row].Add(countx);
                        countx++;
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Fills one value per grid point by walking image rows miny through maxy. Each row pointer
        /// is taken once and every point bucketed to that row is looked up.
        /// </summary>
        private static unsafe void GetCaliperPointsValue(Mat src, int miny, int maxy, List<Point2f> pt2fs, List<int>[] sortx, out double[] pt2fvalues)
        {
            int num = pt2fs.Count;
            if (num > 0)
                pt2fvalues = new double[num];
            else
            {
                pt2fvalues = new double[0];
                return;
            }
            try
            {
                int countx = 0;
                // Starts at -1 so the first loop increment lines row up with sortx[0] at yy =
                // miny.
                int row = -1;
                int col = 0;
                int width = src.Width;
                int height = src.Height;
                for (int yy = miny; yy <= maxy; yy++)
                {
                    row++;
                    // Rows above the image or at or below its last row give 0 for all their
                    // points.
                    if (yy < 0 || yy >= height - 1)
                    {
                        for (int k = 0; k < sortx[row].Count; k++)
                        {
                            countx = sortx[row][k];
                            pt2fvalues[countx] = 0;
                        }
                        continue;
                    }
                    var img = src.Ptr(yy);
                    // Pixels are read as single-channel 8-bit bytes; MeasurePoint converts
                    // multichannel input to gray before this call.
                    byte* pImage = (byte*)img.ToPointer();
                    for (int k = 0; k < sortx[row].Count; k++)
                    {
                        countx = sortx[row][k];
                        // Truncating X picks the pixel to the left with no interpolation. Columns
                        // below 0 or at or past width - 1 read as 0.
                        col = (int)pt2fs[countx].X;
                        if (col < 0 || col >= width - 1)
                            pt2fvalues[countx] = 0;
                        else
                            pt2fvalues[countx] = pImage[col];
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Averages each cross-section of len2count samples into one value at its mean position. It
        /// then takes forward differences between neighbouring cross-sections, giving len1count - 1
        /// gradients.
        /// </summary>
        private static bool CalculateGradient(List<Point2f> pt2fs, double[] ptfvalues, int width, int height, int len1count, int len2count, out List<Point2f> pt2faxis, out List<double> gradients)
        {
            pt2faxis = new List<Point2f>();
            gradients = new List<double>();
            // Rejects sample counts that don't form a full len1count × len2count grid.
            if (len1count * len2count != ptfvalues.Length)
                return false;           //采样区域点数不整，线段可能是垂直或水平方向，暂时报错
            try
            {
                List<Point2f> listpf = new List<Point2f>();
                List<double> listvalue = new List<double>();
                float coorX = 0, coorY = 0;
                double value = 0;
                float ptX = 0, ptY = 0;
                double ptValue = 0;
                int insideCount = 0;
                //按行卷积
                for (int i = 0; i < len1count; i++)
                {
                    coorX = 0;
                    coorY = 0;
                    insideCount = 0;
                    value = 0;
                    for (int j = 0; j < len2count; j++)
                    {
                        ptX = pt2fs[i * len2count + j].X;
                        ptY = pt2fs[i * len2count + j].Y;
                        ptValue = ptfvalues[i * len2count + j];
                        coorX += ptX;
                        coorY += ptY;
                        // Points outside the image are left out of the intensity average but still
                        // counted in the position average below.
                        if (ptX < 0 || ptX >= width - 1 || ptY < 0 || ptY >= height - 1)
                            continue;
                        value += ptValue;
                        insideCount++;
                    }
                    coorX = coorX / len2count;
                    coorY = coorY / len2count;
                    if (insideCount > 0)
                    {
                        value = value / insideCount;
                        listvalue.Add(value);
                    }
                    else
                    {
                        // A cross-section lying entirely outside the image contributes a value of
                        // 0.
                        listvalue.Add(0);
                    }
                    listpf.Add(new Point2f(coorX, coorY));
                }
                //计算梯度
                for (int ii = 0; ii < listpf.Count - 1; ii++)
                {
                    //生成梯度点  
                    if (listpf[ii].X < 0 || listpf[ii].X >= width || listpf[ii].Y < 0 || listpf[ii].Y >= height || listpf[ii + 1].X < 0 || listpf[ii + 1].X >= width || listpf[ii + 1].Y < 0 || listpf[ii + 1].Y >= height)
                    {
                        value = 0;
                    }
                    else
                    {
                        // Example: cross-section averages 40, 40 and 120 give gradients 0 and 80,
                        // placed midway between each neighbouring pair.
                        value = listvalue[ii + 1] - listvalue[ii];
                    }
                    coorX = (listpf[ii].X + listpf[ii + 1].X) * 0.5f;
                    coorY = (listpf[ii].Y + listpf[ii + 1].Y) * 0.5f;
                    pt2faxis.Add(new Point2f(coorX, coorY));
                    gradients.Add(value);
                }
            }
            catch
            {

            }
            // Returns true even if an exception was swallowed part-way.
            return true;
        }

        /// <summary>
        /// Keeps points whose gradient magnitude reaches threshold, unless a later point within the
        /// window has an opposite-sign gradient above threshold and lies closer than sigma. Unlike
        /// FindEdgesPts, threshold is used unscaled here.
        /// </summary>
        private static int FilterCandidatePts(List<Point2f> pt2faxis, List<double> gradients, double threshold, double sigma, out List<Point2f> candidatePt2fs, out List<double> candidateGradients)
        {
            candidatePt2fs = new List<Point2f>();
            candidateGradients = new List<double>();
            // The look-ahead window is ⌊sigma⌋ + 1 points. Example: sigma 2 gives 3. Gradients
            // [30, -30] one pixel apart then drop the first, since 1 < 2, and keep the second,
            // because only later points are compared.
            int maxCount = (int)sigma + 1;
            int maxIndex;
            double grad1, grad2;
            double distanceMin;      //存放最小距离  
            bool isEdge = false;       //isEdge == true 代表该点不是伪边缘点；isEdge == false 代表该点是伪边缘点
            for (int i = 0; i < pt2faxis.Count; i++)
            {
                isEdge = false;
                grad1 = gradients[i];
                if (Math.Abs(grad1) >= threshold)//求大于阈值的梯度
                {
                    isEdge = true;
                    //生成最大索引值
                    maxIndex = i + maxCount < pt2faxis.Count ? i + maxCount : pt2faxis.Count - 1;
                    for (int j = i + 1; j <= maxIndex; j++)      //剔除伪边缘点
                    {
                        grad2 = gradients[j];
                        if (Math.Abs(grad2) >= threshold)
                        {
                            // A negative ratio means the two gradients have opposite signs.
                            if ((grad1 / grad2) < 0)
                            {
                                distanceMin = Math.Sqrt((pt2faxis[i].X - pt2faxis[j].X) * (pt2faxis[i].X - pt2faxis[j].X) + (pt2faxis[i].Y - pt2faxis[j].Y) * (pt2faxis[i].Y - pt2faxis[j].Y));
                                if (distanceMin < sigma)
                                {
                                    isEdge = false;
                                    break;
                                }
                            }
                        }
                    }
                    if (isEdge)
                    {
                        candidatePt2fs.Add(new Point2f(pt2faxis[i].X, pt2faxis[i].Y));
                        candidateGradients.Add(grad1);
                    }
                }
            }
            return candidateGradients.Count;
        }

        /// <summary>
        /// Applies polarity and selection to the parallel lists in place, removing the same index
        /// from both so they stay aligned. Returns how many points remain.
        /// </summary>
        private static int GetEdgePoint(ref List<Point2f> candidatePt2fs, ref List<double> gradients, Translation translation, Selection select)
        {
            int k = 0;
            //仅保留边缘像素梯度为正或为负的像素点
            if (translation == Translation.Negative)
            {
                while (k < gradients.Count)
                {
                    if (gradients[k] > 0)
                    {
                        gradients.RemoveAt(k);
                        candidatePt2fs.RemoveAt(k);
                    }
                    else
                        k++;
                }

            }
            else if (translation == Translation.Positive)
            {
                // As in the other overload, Positive keeps strictly positive gradients and
                // Negative keeps zero or negative ones.
                while (k < gradients.Count)
                {
                    if (gradients[k] <= 0)
                    {
                        gradients.RemoveAt(k);
                        candidatePt2fs.RemoveAt(k);
                    }
                    else
                        k++;
                }
            }
            if (gradients.Count == 0)
            {
                return 0;
            }
            //保留满足查找边缘条件的像素点
            if (select == Selection.First)                  //第一个满足的像素点
            {
                candidatePt2fs.RemoveRange(1, candidatePt2fs.Count - 1);
                gradients.RemoveRange(1, gradients.Count - 1);
            }
            else if (select == Selection.Last)              //最后一个满足的像素点
            {
                candidatePt2fs.RemoveRange(0, candidatePt2fs.Count - 1);
                gradients.RemoveRange(0, gradients.Count - 1);
            }
            else if (select == Selection.Strongest)         //梯度的绝对值最大的像素点
            {
                // Pairwise elimination keeps index 0 when magnitudes tie, so Strongest resolves
                // ties to the earliest point. Unlike the other overload, the gradient keeps its
                // sign.
                while (gradients.Count > 1)
                {
                    if (Math.Abs(gradients[0]) >= Math.Abs(gradients[1]))
                    {
                        gradients.RemoveAt(1);
                        candidatePt2fs.RemoveAt(1);
                    }
                    else
                    {
                        gradients.RemoveAt(0);
                        candidatePt2fs.RemoveAt(0);
                    }
                }
            }
            else if (select == Selection.Weakest)           //梯度的绝对值最小的像素点
            {
                // Here a tie removes index 0, so Weakest resolves ties to the later point.
                while (gradients.Count > 1)
                {
                    if (Math.Abs(gradients[0]) >= Math.Abs(gradients[1]))
                    {
                        gradients.RemoveAt(0);
                        candidatePt2fs.RemoveAt(0);
                    }
                    else
                    {
                        gradients.RemoveAt(1);
                        candidatePt2fs.RemoveAt(1);
                    }
                }
            }
            return candidatePt2fs.Count;
        }
        //实现在区域内寻找边缘梯度
        public static bool MeasurePoint(Mat src, Point2f ptfCnt, double length1, double length2, double angle, double sigma, int threshold, Translation translation, Selection select, out List<Point2f> edgePts, out List<double> gradients)
        {
            edgePts = new List<Point2f>();
            gradients = new List<double>();
            using Mat srcCopy = new Mat();
            int width, height;
            int len1count, len2count;
            int miny, maxy;
            List<Point2f> caliperPts = new List<Point2f>();
            List<Point2f> pt2faxis = new List<Point2f>();
            List<int>[] sortx;
            double[] ptfvalues;
            List<double> listGradient;
            int num = 0;
            if (src.Empty())
                return false;
            src.CopyTo(srcCopy);
            if (srcCopy.Channels() > 1)
            {
                Cv2.CvtColor(srcCopy, srcCopy, ColorConversionCodes.BGR2GRAY);
            }
            width = srcCopy.Width;
            height = srcCopy.Height;
            // Matches the grid size produced by GetCaliperPoints. Example: length1 20.6 gives
            // (int)10.3 × 2 + 1 = 21 samples.
            len1count = (int)(length1 / 2) * 2 + 1;//采样区域点数
            len2count = (int)(length2 / 2) * 2 + 1;//采样区域点数
            // Order matters: grid points and row buckets, then pixel values, then cross-section
            // gradients, then filtering. Each step reads the previous outputs.
            GetCaliperPoints(ptfCnt, length1, length2, angle,
                             out miny, out maxy, out caliperPts, out sortx);
            GetCaliperPointsValue(srcCopy, miny, maxy, caliperPts, sortx,
                              out ptfvalues);
            CalculateGradient(caliperPts, ptfvalues, width, height, len1count, len2count,
                              out pt2faxis, out listGradient);
            // edgePts and gradients are filled here and then narrowed in place by GetEdgePoint, so
            // they are the final outputs.
            num = FilterCandidatePts(pt2faxis, listGradient,
                            threshold, sigma,
                            out edgePts, out gradients);
            if (num > 0)
            {
                num = GetEdgePoint(ref edgePts, ref gradients, translation, select);
            }
            // Success means at least one edge point survived filtering, polarity and selection.
            return num > 0;
        }

        #endregion
    }
}
