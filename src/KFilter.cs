/*
 * Finds sub-pixel centres of line-like responses in an image from Gaussian second derivatives.
 * CriticalPointsSubPix converts the image to gray and filters it with three Hessian kernels.
 * AnalysisDerivateValue reads the float results per pixel and asks HessianEigen, which uses the
 * general Eigen solver, to label each pixel as a minimum, maximum or saddle response.
 * CalculateXyCenter then collapses nearby labelled pixels into weighted centroids.
 * GetXDirectionDeviation builds a first-derivative kernel of the same Gaussian.
 */
using OpenCvSharp;
using System;
using System.Collections.Generic;

namespace DradaZo
{
    /// <summary>
    /// 滤波、阈值分割、形态学、工具等算法
    /// </summary>
    public class KFilter
    {
        /// <summary>
        /// 线的亚像素提取（线要明显，线宽*背景要足够明显）
        /// </summary>
        /// <param name="image">输入图像</param>
        /// <param name="size">卷积核大小</param>
        /// <param name="sigma">sigma</param>
        /// <param name="thres">响应阈值</param>
        /// <param name="pt2fsmin">输出线中心，极小值（ 白底黑线）</param>
        /// <param name="pt2fsmax">输出线中心,极大值（黑底白线）</param>
        /// <param name="pt2fsaddles">输出亚像素点（会产生类似于角点，焊线的点，会比较多）</param>
        public void CriticalPointsSubPix(Mat image, int size, double sigma,double thres, out List<Point2f> pt2fsmin, out List<Point2f> pt2fsmax, out List<Point2f> pt2fsaddles) 
        {
            // An empty image returns these three empty lists. The catch swallows any exception, so
            // callers always receive lists, never null.
            pt2fsmin = new List<Point2f>();
            pt2fsmax = new List<Point2f>();
            pt2fsaddles = new List<Point2f>();
            try
            {
                if (image.Empty())
                    return;

                //转为灰度图
                using Mat gray = new Mat();
                // Multi-channel input is assumed to be in BGR order; single-channel input is
                // copied so gray is always its own Mat.
                if (image.Channels() > 1)
                    Cv2.CvtColor(image, gray, ColorConversionCodes.BGR2GRAY);
                else
                    Cv2.CopyTo(image, gray);

                int width = image.Width;
                int height = image.Height;

                //构建卷积核
                using Mat kernelxx = new Mat(2*size +1, 2*size +1, MatType.CV_32FC1, new Scalar(0));
                using Mat kernelyy = new Mat(2 * size + 1, 2 * size + 1, MatType.CV_32FC1, new Scalar(0));
                using Mat kernelxy = new Mat(2 * size + 1, 2 * size + 1, MatType.CV_32FC1, new Scalar(0));

                #region 卷积核公式代码
                for (int i= -size;i <= size;i++)
                {
                    for (int j = -size; j <= size; j++) 
                    {
                        // kernelxx differentiates twice along the row offset i and kernelyy along
                        // the column offset j. Only the Hessian eigenvalues are used later, so
                        // swapping the two changes no result. The cross kernel is i·j·G/σ⁴.
                        kernelxx.Set(i+size,j+size, (float)((1 - (i*i)/ (sigma * sigma)) * Math.Exp(-1*(i*i+j*j)/(2*sigma*sigma)) * (-1/ (2 * Math.PI * Math.Pow(sigma,4)))));
                        kernelyy.Set(i + size, j + size, (float)((1 - (j * j) / (sigma * sigma)) * Math.Exp(-1 * (i * i + j * j) / (2 * sigma * sigma))* (-1 / (2 * Math.PI * Math.Pow(sigma,4)))));
                        kernelxy.Set(i + size, j + size, (float)((i * j) * Math.Exp(-1 * (i * i + j * j) / (2 * sigma * sigma))* (1 / (2 * Math.PI * Math.Pow(sigma,6)))));
                    }
                }
                #endregion

                using Mat derivativexx = new Mat(height, width, MatType.CV_32FC1, new Scalar(0));
                using Mat derivativeyy = new Mat(height, width, MatType.CV_32FC1, new Scalar(0));
                using Mat derivativexy = new Mat(height, width, MatType.CV_32FC1, new Scalar(0));

                // All three kernels are unchanged by a point flip, so correlation equals
                // convolution here. The CV_32F output depth matches the float pointers read in
                // AnalysisDerivateValue, and Reflect101 mirrors borders without repeating the edge
                // pixel.
                Cv2.Filter2D(gray, derivativexx, derivativexx.Depth(), kernelxx, null, 0, BorderTypes.Reflect101);
                Cv2.Filter2D(gray, derivativeyy, derivativeyy.Depth(), kernelyy, null, 0, BorderTypes.Reflect101);
                Cv2.Filter2D(gray, derivativexy, derivativexy.Depth(), kernelxy, null, 0, BorderTypes.Reflect101);
                //分析二阶导数，得出响应的点并求中心
                AnalysisDerivateValue(derivativexx, derivativeyy, derivativexy, size,thres, out pt2fsmin, out pt2fsmax, out pt2fsaddles);
            }
            catch 
            { }
        }

        /// <summary>
        /// 分析叠加二阶卷积结果，找到线的中心点
        /// </summary>
        /// <param name="xxderivate"></param>二阶卷积xx结果
        /// <param name="yyderivate"></param>二阶卷积Yy结果
        /// <param name="xyderivate"></param>二阶卷积xy结果
        /// <param name="size"></param>结果分析窗口
        /// <param name="pt2fsmin"></param>极小值
        /// <param name="pt2fsmax"></param>极大值
        /// <param name="pt2fsaddles"></param>角点
        public unsafe void AnalysisDerivateValue(Mat xxderivate, Mat yyderivate, Mat xyderivate, int size,double thresh,out List<Point2f> pt2fsmin, out List<Point2f> pt2fsmax, out List<Point2f> pt2fsaddles)
        {
            // Reads the float maps through raw pointers with row stride width, so each Mat must be
            // CV_32FC1 and continuous, as the ones from CriticalPointsSubPix are. Each classified
            // pixel is stored with its smallest absolute eigenvalue as its weight.
            pt2fsmin = new List<Point2f>();
            pt2fsmax = new List<Point2f>();
            pt2fsaddles = new List<Point2f>();

            int width;
            int height;
            float xx;
            float yy;
            float xy;
            // 响应极小值要求对象
            List<Point2f> minPts = new List<Point2f>();
            List<Point2f> maxPts = new List<Point2f>();
            List<Point2f> saddlePts = new List<Point2f>();

            List<double> minValues = new List<double>();
            List<double> maxValues = new List<double>();
            List<double> saddleValues = new List<double>();

            double[,] hessianmat = new double[2,2];

            double min;
            int pointType = -2;
            width = xyderivate.Width;
            height = xyderivate.Height;

            //数据
            float* pxxder = (float*) xxderivate.DataPointer;
            float* pyyder = (float*)yyderivate.DataPointer;
            float* pxyder = (float*)xyderivate.DataPointer;

            // A border of size pixels is skipped, because the kernels saw reflected data there.
            // Points are built as (j, i), that is (column, row).
            for (int i = size; i < height - size; i++)
            {
                for (int j = size; j < width - size; j++)
                {
                    xx = (pxxder + i * width)[j];
                    yy = (pyyder + i * width)[j];
                    xy = (pxyder + i * width)[j];

                    //阈值选择
                    if (xx > thresh - 2 || yy >thresh-2 || xy > thresh-2)
                    {
                        hessianmat[0, 0] = xx;
                        hessianmat[0, 1] = xy;
                        hessianmat[1, 0] = xy;
                        hessianmat[1, 1] = yy;
                        pointType = HessianEigen(hessianmat, 100, 0.0001, thresh, out min);
                        // Both eigenvalues positive (-1) go to minPts, both negative (1) go to
                        // maxPts, and mixed signs (0) go to saddlePts. -2 means the weaker
                        // eigenvalue was not above thresh, and the pixel is dropped.
                        if (pointType == 0)
                        {
                            saddlePts.Add(new Point2f(j, i));
                            saddleValues.Add(min);
                        }
                        else if (pointType == -1)
                        {
                            minPts.Add(new Point2f(j, i));
                            minValues.Add(min);
                        }
                        else if (pointType == 1)
                        {
                            maxPts.Add(new Point2f(j, i));
                            maxValues.Add(min);
                        }
                    }
                }
            }
            //获取每个极小值的坐标重心
            CalculateXyCenter(minPts, minValues, out pt2fsmin);
            CalculateXyCenter(maxPts, maxValues, out pt2fsmax);
            CalculateXyCenter(saddlePts, saddleValues, out pt2fsaddles);
        }

        /// <summary>
        /// 海森特征值计算
        /// </summary>
        /// <param name="hessianmat"></param>
        /// <param name="maxTimes"></param>
        /// <param name="precision"></param>
        /// <param name="value"></param>最小特征值的阈值
        /// <param name="min"></param>特征值最小值
        public int HessianEigen(double[,] hessianmat, int maxTimes, double precision, double value, out double min)
        {
            // Labels a 2x2 Hessian by the signs of its eigenvalues once the smaller magnitude
            // exceeds value. Example: [[3,4],[4,3]] has eigenvalues 7 and -1, so min = 1. With
            // value 0.5 the result is 0; with value 1 it is -2.
            int pointType = -2;
            min = 0;
            double[] real;
            double[] imaginary;
            Eigen(hessianmat, maxTimes, precision, out real, out imaginary);
            //得到的特征值最大值 小于0 说明是极大值 大于0说明是极小值
            min = Math.Min(Math.Abs(real[0]),Math.Abs(real[1]));
            if (min > value)//阈值越大，内部区域需要越厚实
            {
                pointType = 0;
                if (real[0] < 0 && real[1] < 0)
                {
                    pointType = 1;
                }
                else if (real[0] > 0 && real[1] > 0)
                {
                    pointType = -1;
                }
            }
            return pointType;
        }
        /// <summary>
        /// 方阵特征值计算
        /// </summary>
        /// <param name="mathb"></param>
        /// <param name="maxtimes"></param>
        /// <param name="precision"></param>
        /// <param name="real"></param>
        /// <param name="imaginary"></param>
        public void Eigen(double[,] mathb, int maxtimes, double precision, out double[] real, out double[] imaginary)
        {
            //计算方阵的特征值 
            int rows = mathb.GetLength(0);
            // Finds all eigenvalues of a square matrix by deflation on a row-major copy, so mathb
            // is left unchanged. Working from the bottom-right, it peels off 1x1 blocks (real
            // values) or 2x2 blocks (a real pair or a complex-conjugate pair), and runs
            // double-shift QR sweeps while neither applies. For the 2x2 Hessians from
            // HessianEigen, n can only be nn-1 or nn-2, so the sweep branch never runs.
            int cols = mathb.GetLength(1);
            real = new double[cols];
            imaginary = new double[cols];
            int iter = 0;
            int t;
            double p = 0, q = 0, r = 0, w = 0, s = 0;
            double[] mat = new double[rows * cols];
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                    mat[i * cols + j] = mathb[i, j];
            }
            int nn = cols;
            while (nn != 0)
            {
                int n = nn - 1;
                // Walks up the subdiagonal until an entry is negligible next to its two diagonal
                // neighbours scaled by precision. n ends as the top row of the unreduced bottom
                // block.
                while (n > 0 && Math.Abs(mat[n * cols + n - 1]) > precision * (Math.Abs(mat[(n - 1) * cols + n - 1]) + Math.Abs(mat[n * cols + n])))
                    n--;
                //Get 1, 2, 3 ,4
                int n11 = (nn - 1) * cols + (nn - 1);
                int n12 = (nn - 1) * cols + (nn - 2);
                int n21 = (nn - 2) * cols + (nn - 1);
                int n22 = (nn - 2) * cols + (nn - 2);
                //精度满足
                if (n == nn - 1) //1阶矩阵的特征值
                {
                    real[nn - 1] = mat[(nn - 1) * cols + (nn - 1)];
                    imaginary[nn - 1] = 0;
                    nn--;
                    iter = 0;
                }
                else if (n == nn - 2)//2阶矩阵的特征值
                {
                    // The block's eigenvalues solve λ² + bλ + c = 0, with b = -trace and c =
                    // determinant; d is the discriminant.
                    double b = -(mat[n11] + mat[n22]);
                    double c = mat[n11] * mat[n22] - mat[n12] * mat[n21];
                    double d = b * b - 4.0 * c;
                    double y = Math.Sqrt(Math.Abs(d));
                    if (d > 0)
                    {
                        // The larger-magnitude root is taken with the sign that adds to -b, and
                        // the other root is c divided by it, which avoids cancellation. Example:
                        // trace 6 and det -7 give b = -6, d = 64, y = 8, s = -1, and roots 7 and
                        // -7/7 = -1.
                        s = 1;
                        if (b < 0)
                            s = -1;
                        real[nn - 1] = (-b - s * y) / 2.0;
                        real[nn - 2] = c / real[nn - 1];
                        imaginary[nn - 1] = 0;
                        imaginary[nn - 2] = 0;
                    }
                    else
                    {
                        // Gives the complex pair -b/2 ± i·√|d|/2. For a symmetric block the
                        // discriminant equals (a−f)² + 4e² for [[a,e],[e,f]], so in exact
                        // arithmetic this branch only yields a double root.
                        real[nn - 1] = -b / 2.0;
                        real[nn - 2] = real[nn - 1];
                        imaginary[nn - 1] = y / 2.0;
                        imaginary[nn - 2] = -imaginary[nn - 1];
                    }
                    nn -= 2;
                    iter = 0;

                }
                else//qr分解
                {
                    // Throws once more than maxtimes sweeps pass without deflating a block;
                    // HessianEigen passes 100.
                    if (iter > maxtimes)
                    {
                        throw new Exception(string.Format("迭代了{0}次，可还是没解出来……", iter));
                    }
                    iter++;
                    //暂且使用原来的矩阵进行正交相似变换为上海森伯格矩阵
                    for (int i = n + 2; i < nn; i++)
                        mat[i * cols + i - 2] = 0;
                    for (int i = n + 3; i < nn; i++)
                        mat[i * cols + i - 3] = 0;
                    for (int k = n; k < nn - 1; k++)
                    {
                        // Later steps take p, q and r from the bulge left below the subdiagonal by
                        // the previous reflection, moving it down one row per step.
                        if (k != n)
                        {
                            p = mat[k * cols + k - 1];
                            q = mat[(k + 1) * cols + k - 1];
                            r = 0;
                            if (k != nn - 2)
                                r = mat[(k + 2) * cols + k - 1];
                        }
                        else//part of QR
                        {
                            // First step of a sweep. s and w are the trace and determinant of the
                            // trailing 2x2 block. p, q and r are the first column of (H−σ1)(H−σ2)
                            // for those two shifts, built from the leading rows. The index names
                            // n11..n22 are reused for the leading block only after s and w are
                            // taken.
                            s = mat[n11] + mat[n22];
                            w = mat[n22] * mat[n11] - mat[n12] * mat[n21];

                            n11 = n * cols + n;
                            n12 = n * cols + n + 1;
                            n21 = (n + 1) * cols + n;
                            n22 = (n + 1) * cols + n + 1;
                            p = (mat[n11]) * (mat[n11] - s) + (mat[n12]) * (mat[n21]) + w;
                            q = (mat[n21]) * (mat[n11] + mat[n22] - s);
                            r = (mat[n21]) * (mat[(n + 2) * cols + n + 1]);
                        }
                        // A Householder reflector built from (p, q, r) is applied to rows k..k+2
                        // from the left and to columns k..k+2 from the right. At k = nn-2 only two
                        // rows and columns take part.
                        if (!(Math.Abs(p) + Math.Abs(q) + Math.Abs(r) == 0))//如果不为0
                        {
                            s = 1;
                            if (p < 0)
                                s = -1;
                            // sign carries p's sign, so p + sign never cancels.
                            double sign = s * Math.Sqrt(p * p + q * q + r * r);
                            if (k != n)
                                mat[k * cols + k - 1] = -sign;
                            double vk = -q / sign;
                            double wk = -r / sign;
                            double pk = -p / sign;
                            double kq = -pk - wk * r / (p + sign);
                            double kw = vk * r / (p + sign);
                            double km = -pk - vk * q / (p + sign);

                            for (int j = k; j < nn; j++)
                            {
                                n11 = k * cols + j;
                                n12 = (k + 1) * cols + j;
                                p = pk * mat[n11] + vk * mat[n12];
                                q = vk * mat[n11] + kq * mat[n12];
                                r = wk * mat[n11] + kw * mat[n12];
                                if (k != nn - 2)
                                {
                                    n21 = (k + 2) * cols + j;
                                    p += wk * mat[n21];
                                    q += kw * mat[n21];
                                    r += km * mat[n21];
                                    mat[n21] = r;
                                }
                                mat[n12] = q;
                                mat[n11] = p;
                            }
                            // The column update stops at row k+3, the lowest row where a
                            // Hessenberg matrix holding one bulge can be nonzero in those columns.
                            t = k + 3;
                            if (t >= nn - 1)
                                t = nn - 1;
                            for (int i = n; i <= t; i++)
                            {
                                n11 = i * cols + k;
                                n12 = i * cols + k + 1;
                                p = pk * mat[n11] + vk * mat[n12];
                                q = vk * mat[n11] + kq * mat[n12];
                                r = wk * mat[n11] + kw * mat[n12];
                                if (k != nn - 2)
                                {
                                    n21 = i * cols + k + 2;
                                    p += wk * mat[n21];
                                    q += kw * mat[n21];
                                    r += km * mat[n21];
                                    mat[n21] = r;
                                }
                                mat[n12] = q;
                                mat[n11] = p;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 计算坐标中心，最近原则分组，把周围邻近的响应的值重新进行中心计算
        /// </summary>
        /// <param name="xys"></param>
        /// <returns></returns>
        private void CalculateXyCenter(List<Point2f> xys,List<double> values, out List<Point2f> pts)
        {
            // Groups points greedily in input order. Each point joins the first group that has any
            // member closer than 3 pixels, or else starts a new group. Groups are never merged
            // later. values must be parallel to xys, and each group's output is its value-weighted
            // centroid.
            pts = new List<Point2f>();
            if (xys.Count == 0)
                return;
            List<Point2f> remainingPts = new List<Point2f>(xys);
            List<double> remainingValues = new List<double>(values);
            List<List<Point2f>> lists = new List<List<Point2f>>();
            List<List<double>> valuelists = new List<List<double>>();
            bool done = true;
            while (remainingPts.Count > 0)
            {
                done = false;
                for (int i = 0; i < lists.Count; i++)
                {
                    for (int j = 0; j < lists[i].Count; j++)
                    {
                        if (Math.Sqrt((remainingPts[0].X - lists[i][j].X) * (remainingPts[0].X - lists[i][j].X) + (remainingPts[0].Y - lists[i][j].Y) * (remainingPts[0].Y - lists[i][j].Y)) < 3)
                        {
                            done = true;
                            lists[i].Add(new Point2f(remainingPts[0].X, remainingPts[0].Y));
                            valuelists[i].Add(remainingValues[0]);
                            break;
                        }
                    }
                    if (done)
                    {
                        break;
                    }
                }
                if (!done)
                {
                    lists.Add(new List<Point2f>());
                    lists[lists.Count - 1].Add(new Point2f(remainingPts[0].X, remainingPts[0].Y));
                    valuelists.Add(new List<double>());
                    valuelists[valuelists.Count - 1].Add(remainingValues[0]);
                }
                remainingPts.RemoveAt(0);
                remainingValues.RemoveAt(0);
            }
            // Example: (10,5) with weight 2 and (11,5) with weight 6 are 1 apart and share a
            // group. The sum is 8, so x = 10·2/8 + 11·6/8 = 10.75 and y = 5.
            for (int i = 0; i < lists.Count; i++)
            {
                double x = 0;
                double y = 0;
                double sum = 0;
                int num = lists[i].Count;
                for (int j = 0; j < num; j++)
                {
                    sum += valuelists[i][j];
                }
                for (int j = 0; j < num; j++)
                {
                    x += lists[i][j].X * valuelists[i][j] / sum;
                    y += lists[i][j].Y * valuelists[i][j] / sum;
                }
                pts.Add(new Point2f((float)x, (float)y));
            }
        }
        /// <summary>
        /// 方向求导算子X方向
        /// </summary>
        /// <param name="winsize"></param>
        /// <param name="sigma"></param>
        /// <returns></returns>
        public double [,] GetXDirectionDeviation(int winsize,double sigma)
        {
            // First derivative of the same normalized Gaussian along the column offset j, equal to
            // -j·G/σ². Example: winsize 1 gives a 3x3 kernel whose centre column is 0, left column
            // positive and right column negative.
            int size = winsize * 2 + 1;
            double[,] kernel = new double[size,size];
            for (int i = -winsize; i <= winsize; i++)
                for (int j = -winsize; j <= winsize; j++)
                    kernel[i + winsize, j + winsize] = -j / (2 * Math.PI * Math.Pow(sigma, 4)) * Math.Exp(-1 * (i * i + j * j) / (2 * sigma * sigma));

            return kernel;
        }
    }
}
