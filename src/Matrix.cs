/*
 * Stores a dense matrix as a row-major double array of Rows × Cols values, where element (i, j)
 * sits at index i*Cols + j, and builds arithmetic on top of that layout. Instance Add and Sub
 * return new matrices. The static Add, Sub, Mult, Transpos and Inverse1 report 1 for success and
 * -1 for a size mismatch or a singular input. Determinants come from a closed formula for 2×2 and
 * 3×3 (Det) or from elimination (Det1). Accompany and Inverse build an inverse from cofactors, and
 * a separate Inverse overload runs Gauss-Jordan elimination on plain double[,] arrays.
 */
using System;
using System.Collections.Generic;

namespace DradaZo
{
    public class Matrix
    {
        /// <summary>
        /// _M is the row count and _N the column count; together they decide how flat indices map
        /// to (i, j).
        /// </summary>
        private int _M;
        private int _N;
        /// <summary>
        /// Row-major storage, with element (i, j) at i*_N + j; it stays null after the
        /// parameterless constructor until InitMatrix runs.
        /// </summary>
        private double[] _Values;

        /// <summary>
        /// Setting Rows or Cols changes only the shape and leaves Values at its old length;
        /// InitMatrix reallocates it to match.
        /// </summary>
        public int Rows { get => _M; set => _M = value; }
        public int Cols { get => _N; set => _N = value; }

        public double[] Values { get => _Values; }

        /// <summary>
        /// Builds a new 2D copy through Get() on every read, so writes to the returned array do not
        /// reach the matrix.
        /// </summary>
        public double[,] Arrvals { get => Get() ;}
        
        
        public int Size { get => _M * _N;}



        /// <summary>
        /// Flat index straight into the row-major storage; only the array's own bounds are checked.
        /// </summary>
        public double this[int index]
        {
            get { return _Values[index]; }
            set { _Values[index] = value; }
        }

        /// <summary>
        /// Maps (i, j) to i*_N + j; in a 3×4 matrix, [1, 2] reads flat index 6. The indices are not
        /// checked against the shape, so a j at or beyond _N lands in the next row.
        /// </summary>
        public double this[int i, int j]
        {
            get { return _Values[i * _N + j]; }
            set { _Values[i * _N + j] = value; }
        }

        /// <summary>
        /// Leaves Values null, so the shape must be set and InitMatrix called before any element is
        /// read or written.
        /// </summary>
        public Matrix()
        {
            _M = 0;
            _N = 0;
        }
        /// <summary>
        /// Copies only the shape; the new matrix shares mt's Values array, so a write through
        /// either matrix is seen by both.
        /// </summary>
        public Matrix(Matrix mt)
        {
            _M = mt.Rows;
            _N = mt.Cols;
            _Values = mt.Values;
        }
        public Matrix(int mm, int nn)
        {
            _M = mm;
            _N = nn;
            _Values = new double[mm * nn];
        }
        /// <summary>
        /// When values.Count differs from mm*nn, the list is ignored and the matrix stays all
        /// zeros.
        /// </summary>
        public Matrix(int mm, int nn, List<double> values)
        {
            _M = mm;
            _N = nn;
            _Values = new double[mm * nn];
            if (mm * nn == values.Count)
                _Values = values.ToArray();
        }

        /// <summary>
        /// When the length matches, the caller's array itself becomes the storage, so later changes
        /// to it show in the matrix; otherwise the matrix stays all zeros.
        /// </summary>
        public Matrix(int mm, int nn, double[] values)
        {
            _M = mm;
            _N = nn;
            _Values = new double[mm * nn];
            if (mm * nn == values.Length)
                _Values = values;
        }

        /// <summary>
        /// Copies values[i, j] into row-major order only when the total element count equals mm*nn;
        /// otherwise all elements stay zero.
        /// </summary>
        public Matrix(int mm, int nn, double[,] values)
        {
            _M = mm;
            _N = nn;
            _Values = new double[mm * nn];
            if (mm * nn == values.Length)
            {
                for (int i = 0; i < mm; i++)
                {
                    for (int j = 0; j < nn; j++)
                    {
                        _Values[i * nn + j] = values[i, j];
                    }
                }
            }
        }

        /// <summary>
        /// These setters change only the shape; Values keeps its length until InitMatrix is called.
        /// </summary>
        public void SetRC(int mm, int nn)
        {
            _M = mm;
            _N = nn;
        }
        public void SetR(int mm)
        {
            _M = mm;
        }
        public void SetC(int nn)
        {
            _N = nn;
        }
        /// <summary>
        /// Allocates zeroed storage for the current shape and drops any earlier values.
        /// </summary>
        public void InitMatrix()
        {
            _Values = new double[_M * _N];
        }

        public void FreeMatrix()
        {

        }

        //获得矩阵第i行，第j列的值
        public double Get(int i, int j)
        {
            // An i or j past the shape returns the marker -31415 instead of throwing; negative
            // indices are not caught here.
            if (i >= _M || j >= this._N)
                return -31415;
            return _Values[i * _N + j];
        }

        //获得矩阵的二维数据
        public double[,] Get()
        {
            // Copies the row-major storage into a new [Rows, Cols] array, one element at a time.
            double[,] temp = new double[_M,_N];
            for (int i = 0; i < _M; i++)
            {
                for (int j = 0; j < _N; j++)
                    temp[i,j] = _Values[ i * _N + j];
            }
            return temp;
        }
        //设置矩阵第i行，第j列的值为val
        public int Set(int i, int j, double val)
        {
            // Returns -1 without writing when i or j is past the shape, and 1 after the write.
            if (i >= _M || j >= _N)
                return -1;
            _Values[i * _N + j] = val;
            return 1;
        }

        //矩阵相加，m必须和本矩阵大小相同
        public Matrix Add(Matrix m)
        {
            // The result always has this matrix's shape; if m differs in size, the loop is skipped
            // and the all-zero M is returned.
            Matrix M = new Matrix(this._M, this._N);
            int i = 0, j = 0;
            if (this._M == m.Rows && this._N == m.Cols)
            {
                for (i = 0; i < M.Rows; i++)
                {
                    for (j = 0; j < M.Cols; j++)
                    {
                        M[i, j] = this[i, j] + m[i, j];
                    }
                }
            }
            return M;
        }

        //矩阵相加，rwResult=A+B;
        public static int Add(Matrix A, Matrix B, ref Matrix C)
        {
            int i = 0, j = 0;
            // C must already be allocated with A's shape; it is filled in place, and -1 means
            // nothing was written.
            if (A.Rows != B.Rows || A.Cols != B.Cols || A.Rows != C.Rows || A.Cols != C.Cols)  //A,B,C必须有相同的行和列
            {
                return -1;
            }
            for (i = 0; i < C.Rows; i++)
            {
                for (j = 0; j < C.Cols; j++)
                {
                    C[i, j] = A[i, j] + B[i, j];
                }
            }
            return 1;
        }

        //矩阵相减，m必须和本矩阵大小相同
        public Matrix Sub(Matrix m)
        {
            // Same shape rule as Add: a size mismatch returns the all-zero M.
            Matrix M = new Matrix(this._M, this._N);
            if (this._M == m.Rows && this._N == m.Cols)
            {
                for (int i = 0; i < M.Rows; i++)
                {
                    for (int j = 0; j < M.Cols; j++)
                    {
                        M[i, j] = this[i, j] - m[i, j];
                    }
                }
            }
            return M;
        }

        //矩阵相减，rwResult=A-B;
        public static int Sub(Matrix A, Matrix B, ref Matrix C)
        {
            // A, B and C must share one shape; C receives A - B element by element.
            int i = 0, j = 0;
            if (A.Rows != B.Rows || A.Cols != B.Cols || A.Rows != C.Rows || A.Cols != C.Cols)  //A,B,C必须有相同的行和列
            {
                return -1;
            }
            for (i = 0; i < C.Rows; i++)
            {
                for (j = 0; j < C.Cols; j++)
                {
                    C[i, j] = A[i, j] - B[i, j];
                }
            }
            return 1;
        }

        //矩阵相乘，C=A*B;
        public static int Mult(Matrix A, Matrix B, out Matrix C)
        {
            double temp = 0;
            C = new Matrix(A.Rows, B.Cols);
            if (A.Rows != C.Rows || B.Cols != C.Cols) //C矩阵必须适合保存矩阵相乘的结果
            {
                return -1;
            }
            // A.Cols must equal B.Rows; on failure C is still handed back as a zero A.Rows ×
            // B.Cols matrix.
            if (A.Cols != B.Rows) //A的列数必须等于B的行数
            {
                return -1;
            }

            for (int i = 0; i < C.Rows; i++)
            {
                for (int j = 0; j < C.Cols; j++)
                {
                    temp = 0;
                    // Dot product of row i of A and column j of B; for example, [1 2] times [3; 4]
                    // gives 1*3 + 2*4 = 11.
                    for (int k = 0; k < A.Cols; k++)
                    {
                        temp += A[i, k] * B[k, j];
                    }
                    C[i, j] = temp;
                }
            }
            return 1;
        }

        //求矩阵的行列式，A为方阵
        public static double Det(ref Matrix A)
        {
            double val = 0;
            // Only 2×2 and 3×3 square matrices are handled; any other shape returns the marker
            // -31415.
            if (A.Rows != A.Cols || (A.Rows != 2 && A.Rows != 3))//行列式对矩阵要求是方阵，本程序只限3阶及其以内
                return -31415;
            if (A.Rows == 2)
            {
                val = A[0, 0] * A[1, 1] - A[0, 1] * A[1, 0];
            }
            else
            {
                // Rule of Sarrus: three forward diagonal products minus three backward ones; the
                // identity gives 1.
                val = A[0, 0] * A[1, 1] * A[2, 2] + A[0, 1] * A[1, 2] * A[2, 0] + A[0, 2] * A[1, 0] * A[2, 1] - A[0, 0] * A[1, 2] * A[2, 1] - A[0, 1] * A[1, 0] * A[2, 2] - A[0, 2] * A[1, 1] * A[2, 0];
            }
            return val;
        }

        //求矩阵转置
        public static int Transpos(Matrix A, out Matrix B)
        {
            int i, j;
            // C is built with the sharing constructor, so it reads A's own storage; the loop below
            // only reads it.
            B = new Matrix(A.Cols, A.Rows);
            Matrix C = new Matrix(A);
            //判断输入是否正确
            //(a)B的行数等于A的列数
            //(b)B的列数等于A的行数
            if (C.Rows != B.Cols || C.Cols != B.Rows)
                return -1;
            for (i = 0; i < B.Rows; i++)
            {
                for (j = 0; j < B.Cols; j++)
                {
                    // B[i, j] takes A[j, i]; a 2×3 A gives a 3×2 B whose row 0 is A's column 0.
                    B[i, j] = C[j, i];
                }
            }
            C.FreeMatrix();
            C = null;
            return 1;
        }

        //求矩阵的逆矩阵
        public static int Inverse1(Matrix A, out Matrix B)
        {
            // Gauss-Jordan inversion: C holds [A | I], with A.Rows rows and twice as many columns,
            // and is reduced until its left half is the identity. The right half is then read out
            // as the inverse.
            int i = 0, j = 0, k = 0;
            Matrix C = new Matrix(A.Rows, 2 * A.Rows);
            double temp = 0d, temp1 = 0d;
            Matrix D = new Matrix(A);
            B = new Matrix(D.Rows, D.Cols);
            // Only a square A passes; B takes D's shape, so the checks on B follow from the check
            // on D.
            if (D.Rows != D.Cols || B.Rows != B.Cols || D.Rows != B.Rows)//A,B必须都是方阵且大小相同
                return -1;
            //对C初始化，C=[A E],E为单位阵
            C.InitMatrix();
            // The left half copies A, and the right half puts 1 where the column offset j - D.Cols
            // equals the row, which forms the identity.
            for (i = 0; i < C.Rows; i++)
            {
                for (j = 0; j < C.Cols; j++)
                {
                    if (j <= D.Cols - 1)//构造初等行变换阵C的左半边
                    {
                        C[i, j] = D[i, j];
                    }
                    else
                    {
                        if (i == j - D.Cols)//构造初等行变换阵C的右半边
                        {
                            C[i, j] = 1;
                        }
                        else
                        {
                            C[i, j] = 0;
                        }
                    }
                }
            }
            // Forward pass: a zero pivot is swapped with the first lower row that is nonzero in
            // column k, and -1 is returned when there is no such row because the matrix is
            // singular. Pivots are compared with exactly zero.
            for (k = 0; k < C.Rows - 1; k++)//化为阶梯阵
            {
                if (C[k, k] == 0)
                {
                    for (i = k + 1; i < C.Rows; i++)
                        if (C[i, k] != 0)
                        {
                            break;
                        }
                    if (i >= C.Rows)//矩阵不可逆且不能化为阶梯阵
                        return -1;
                    for (j = 0; j < C.Cols; j++)
                    {
                        temp = C[k, j];
                        C[k, j] = C[i, j];
                        C[i, j] = temp;
                    }
                }
                for (i = k + 1; i < C.Rows; i++)//初等行变换，化为阶梯形
                {
                    // Multiplier that zeroes C[i, k]; with pivot 2 and entry 6 it is 3, so row i
                    // becomes row i minus 3 × row k.
                    temp1 = C[i, k] / C[k, k];
                    for (j = 0; j < C.Cols; j++)
                    {
                        temp = C[i, j] - C[k, j] * temp1;
                        C[i, j] = temp;
                    }
                }
            }
            // Backward pass from the last pivot upward; it clears each column above the diagonal
            // so the left half becomes diagonal.
            for (k = C.Rows - 1; k > 0; k--)//化为行最简形
            {
                if (C[k, k] == 0)
                {
                    for (i = k + 1; i < C.Rows; i++)
                        if (C[i, k] != 0)
                        {
                            break;
                        }
                    if (i >= C.Rows)//矩阵不可逆且不能化为阶梯阵
                        return -1;
                    for (j = 0; j < C.Cols; j++)
                    {
                        temp = C[k, j];
                        C[k, j] = C[k + 1, j];
                        C[k + 1, j] = temp;
                    }
                }
                // Row k is already zero left of k and, because later columns were cleared first,
                // right of k in the left half; subtracting it therefore changes only column k and
                // the right half.
                for (i = k - 1; i >= 0; i--)
                {
                    temp1 = C[i, k] / C[k, k];
                    for (j = 0; j < C.Cols; j++)
                    {
                        temp = C[i, j] - temp1 * C[k, j];
                        C[i, j] = temp;
                    }
                }
            }
            // Divides each row by its diagonal entry so the left half becomes the identity; rows
            // whose diagonal is already 1 are skipped.
            for (i = 0; i < C.Rows; i++)//化为最简形
            {
                if (C[i, i] != 1)
                {
                    temp1 = 1.0 / C[i, i];
                    for (j = 0; j < C.Cols; j++)
                    {
                        temp = C[i, j] * temp1;
                        C[i, j] = temp;
                    }
                }
            }
            for (i = 0; i < B.Rows; i++)//提取出逆矩
            {
                for (j = 0; j < B.Rows; j++)
                {
                    // The inverse sits in columns Rows to 2*Rows - 1 of C; for a 2×2 A, B[0, 1]
                    // comes from C[0, 3].
                    B[i, j] = C[i, j + C.Rows];
                }
            }

            C.FreeMatrix();
            C = null;
            return 1;
        }
        /// <summary>
        /// Writes A, not this matrix, with four spaces after every value and CRLF after every row;
        /// a matrix with no rows gives null.
        /// </summary>
        public string Out(ref Matrix A)
        {
            string str = null;
            for (int i = 0; i < A.Rows; i++)
            {
                for (int j = 0; j < A.Cols; j++)
                    str += A[i, j].ToString() + "    ";
                str += "\r\n";
            }
            return str;
        }
        /// <summary>
        /// Same layout as Out, with each value passed through the numeric format string; "F3"
        /// writes 1.5 as 1.500.
        /// </summary>
        public string Outt(ref Matrix A, string format)
        {
            string str = null;
            for (int i = 0; i < A.Rows; i++)
            {
                for (int j = 0; j < A.Cols; j++)
                    str += A[i, j].ToString(format) + "    ";
                str += "\r\n";

            }
            return str;
        }

        //****赋值****
        public void Fuzhi(ref Matrix A, double[] arr)
        {
            // Fills A in row-major order from arr; arr needs at least Rows*Cols entries.
            int i, j;
            int index = 0;
            for (i = 0; i < A.Rows; i++)
                for (j = 0; j < A.Cols; j++)
                    A[i, j] = arr[index++];
        }

        // ****** 求矩阵的伴随矩阵 *******
        public void Accompany(ref Matrix A, ref Matrix B)
        {
            // For each element (k, h), the minor that leaves out row k and column h is copied into
            // arr1. Its Det1 determinant, signed by (-1)^(k+h), is stored in B[h, k].
            int i = 0, j = 0;
            Matrix arr1 = new Matrix(A.Rows - 1, A.Cols - 1);//伴随矩阵中做行列式的元素
            for (int k = 0; k < A.Rows; k++)
            {
                for (int h = 0; h < A.Cols; h++)//关于伴随矩阵中某个元素确定的循环
                {
                    // i and j walk A while q and p walk the minor, and the walker steps over row k
                    // and column h when it reaches them. For a 3×3 A and (k, h) = (0, 1), the
                    // minor is rows 1 and 2 taken at columns 0 and 2.
                    for (int q = 0; q < A.Rows - 1; q++)
                    {
                        for (int p = 0; p < A.Cols - 1; p++)
                        {
                            if (i == k)//跳出k行
                                i++;
                            if (j == h)//跳出h列
                                j++;
                            arr1[q, p] = A[i, j++];
                        }
                        j = 0;
                        i++;
                    }
                    i = 0; j = 0;
                    // The sign alternates by position: (0, 0) is +, (0, 1) is -, (1, 1) is +.
                    B[h, k] = Math.Pow(-1, Convert.ToDouble(k + h)) * arr1.Det1(ref arr1);
                }
            }
        }

        // ***** 矩阵求逆 ******
        public static void Inverse(Matrix A, out Matrix B)
        {
            // Each entry from Accompany is divided by A's Det1 determinant, which is computed
            // again for every element; a zero determinant gives infinities or NaN, since this is
            // double division.
            B = new Matrix(A.Rows, A.Cols);
            Matrix arr = new Matrix(A.Rows, A.Cols);//用来存储矩阵的伴随矩阵
            arr.Accompany(ref A, ref arr);
            for (int i = 0; i < A.Rows; i++)
                for (int j = 0; j < A.Cols; j++)
                    B[i, j] = arr[i, j] / arr.Det1(ref A);
        }

        // ***** 矩阵复制 *******
        public void Equal(ref Matrix A, ref Matrix B)
        {
            // Copies over A's shape, so B must have at least A's rows and columns.
            for (int i = 0; i < A.Rows; i++)
                for (int j = 0; j < A.Cols; j++)
                    B[i, j] = A[i, j];
        }

        /// <summary>
        /// Eliminates A in place to upper triangular form and multiplies its diagonal. B holds a
        /// copy taken first and written back before it returns, so A comes out unchanged. nS counts
        /// the row swaps, and the factor (-1)^nS is applied once.
        /// </summary>
        public double Det1(ref Matrix A)
        {
            //求矩阵A的行列式;
            Matrix B = new Matrix(A.Rows, A.Cols);
            B.Equal(ref A, ref B);// 矩阵复制过程 
            double nS = 0;
            int i;//行数
            int len = 0;
            double temp, temp2;//辅助变量
            double[] arr1 = new double[A.Cols];
            double[] arr2 = new double[A.Cols];
            len = A.Rows;
            for (i = 0; i < len - 1; i++)//行数循环
            {
                // A zero pivot is exchanged with a later row h whose entry in column i is nonzero.
                if (A[i, i] == 0)//左上角的元素为0，则该行与后面的行交换
                {
                    for (int h = i; h < A.Rows;)
                    {
                        if (A[h, i] == 0)
                            h++;
                        if (h < A.Rows && A[h, i] != 0)
                        {
                            for (int j = 0; j < A.Cols; j++)
                            {
                                arr1[j] = A[h, j];
                                arr2[j] = A[i, j];
                                A[i, j] = arr1[j];
                                A[h, j] = arr2[j];
                            }
                            nS++;
                            break;
                        }
                        else
                            if (h == A.Rows)//行列值为0
                            {
                                B.Equal(ref B, ref A);
                                return 0;
                            }

                    }
                }
                // Clears column i below the pivot; columns left of i are already zero in both
                // rows. Rows [2 4] and [6 5] use multiplier 3, which gives [0 -7] and a product of
                // 2 × -7 = -14.
                for (int k = i + 1; k < len; k++)
                {
                    temp2 = A[k, i] / A[i, i];
                    for (int l = i; l < len; l++)
                    {
                        temp = (A[k, l] - A[i, l] * temp2);//该行列元素
                        A[k, l] = temp;
                    }
                }
            }
            double sum = Math.Pow(-1, nS);
            for (int t = 0; t < A.Cols; t++)
            {
                sum = sum * A[t, t];
            }
            // Copies the saved values back into A, undoing the elimination.
            B.Equal(ref B, ref A);
            return sum;
        }

        //化为上三角阵，行列式不变
        public void Shangsanjiao(ref Matrix A)
        {
            // Runs the same forward elimination as Det1 on A in place, with no copy kept, leaving
            // A in upper triangular form.
            int i;//行数
            int len = 0;
            double t, t2;//中间变量
            double[] arr1 = new double[A.Cols];
            double[] arr2 = new double[A.Cols];
            len = A.Rows;
            for (i = 0; i < len - 1; i++)//行数循环
            {
                if (A[i, i] == 0)//左上角的元素为0，则该行与后面的行交换
                {
                    for (int h = i; h < A.Rows;)
                    {
                        if (A[h, i] == 0)
                            h++;
                        if (h < A.Rows && A[h, i] != 0)
                        {
                            for (int j = 0; j < A.Cols; j++)
                            {
                                arr1[j] = A[h, j];
                                arr2[j] = A[i, j];
                                A[i, j] = arr1[j];
                                A[h, j] = arr2[j];
                            }
                            break;
                        }
                        else
                            if (h == A.Rows)//行列值为0
                            i++;

                    }
                }
                for (int k = i + 1; k < len; k++)
                {
                    t2 = A[k, i] / A[i, i];
                    for (int l = i; l < len; l++)
                    {
                        t = (A[k, l] - A[i, l] * t2);
                        A[k, l] = t;
                    }
                }
            }
        }


        #region 方阵求逆
        /// <summary>
        /// 方阵求逆
        /// </summary>
        public static double[,] Inverse(double[,] Array)
        {
            // Works in a (2m+1) × (2n+1) array. The left m×n block holds Array and a block
            // starting at column n holds the identity, so after elimination columns n to 2n-1 hold
            // the inverse.
            int i = 0, j = 0;
            double Temp;
            int m = 0, n = 0;
            double pivot;
            m = Array.GetLength(0);
            n = Array.GetLength(1);
            //创建大的矩阵
            double[,] augmented = new double[2 * m + 1, 2 * n + 1];
            double[,] inverse;
            //初始化大的矩阵             
            for (i = 0; i < 2 * m + 1; i++)
            {
                j = 0;
                while (j < 2 * n + 1)
                {
                    augmented[i, j] = 0;
                    j++;
                }
            }
            //把Array矩阵赋予如大的矩阵中  左边
            for (i = 0; i < m; i++)
            {
                j = 0;
                while (j < n)
                {
                    augmented[i, j] = Array[i, j];
                    j++;
                }
            }
            //初始化右部矩阵 
            for (i = 0; i < m; i++)
            {
                for (j = n; j <= 2 * n; j++)
                {
                    if (j - i == m)
                    {
                        augmented[i, j] = 1;
                    }
                    else
                    {
                        augmented[i, j] = 0;
                    }
                }
            }
            // For each pivot i, row i is scaled so its diagonal is 1, then every other row
            // subtracts its column-i entry times row i. A zero diagonal is first swapped with the
            // first lower row that is nonzero in column i. For example, [[2,0],[0,4]] gives [[0.5,0],[0,0.25]].
            for (i = 0; i < m; i++)
            {
                for (int r = i + 1; augmented[i, i] == 0 && r < m; r++)
                {
                    if (augmented[r, i] != 0)
                    {
                        for (int p = 0; p < 2 * n; p++)
                        {
                            Temp = augmented[i, p];
                            augmented[i, p] = augmented[r, p];
                            augmented[r, p] = Temp;
                        }
                    }
                }
                //保存矩阵的主对角线的元素，以便进行后续的计算
                if (augmented[i, i] != 1)
                {
                    pivot = augmented[i, i];
                    augmented[i, i] = 1;
                    for (j = i + 1; j < 2 * n; j++)
                    {
                        augmented[i, j] = augmented[i, j] / pivot;
                    }
                }
                for (int k = 0; k < m; k++)
                {
                    if (k != i)
                    {
                        Temp = augmented[k, i];
                        //初等变行变换
                        for (int p = 0; p < 2 * n; p++)
                        {
                            augmented[k, p] = augmented[k, p] - Temp * augmented[i, p];
                        }
                    }
                }
            }
            //求矩阵的逆
            inverse = new double[m, n];
            // Copies columns n to 2n-1 into an m×n result; for a 2×2 input, result[0, 1] comes
            // from augmented[0, 3].
            for (i = 0; i < m; i++)
            {
                for (j = n; j < 2 * n; j++)
                {
                    inverse[i, j - n] = augmented[i, j];
                }
            }
            return inverse;
        }

        #endregion
    }
}
