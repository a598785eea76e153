/*
 * Checks the Matrix class, whose constructor takes values in row-major order. Instance Add and Sub
 * return new matrices. Static Add, Sub, Mult, Transpos and Inverse1 report 1 on success and -1 on
 * a size mismatch or a singular input. Det and Det1 compute determinants, Shangsanjiao
 * triangulates in place, and Out writes the rows as text.
 */
using Xunit;

namespace DradaZo.Tests
{
    public class MatrixTests
    {
        static Matrix M(int rows, int cols, params double[] values)
        {
            return new Matrix(rows, cols, values);
        }

        [Fact]
        public void AddAndSub()
        {
            Matrix a = M(2, 2, 1, 2, 3, 4), b = M(2, 2, 10, 20, 30, 40);
            Assert.Equal(new double[] { 11, 22, 33, 44 }, a.Add(b).Values);
            Assert.Equal(new double[] { 9, 18, 27, 36 }, b.Sub(a).Values);
            // Adding a 2x3 to a 2x2 is expected to give zeros in the 2x2 shape rather than throw.
            Assert.Equal(new double[] { 0, 0, 0, 0 }, a.Add(M(2, 3, 1, 1, 1, 1, 1, 1)).Values);

            Matrix c = new Matrix(2, 2);
            Assert.Equal(1, Matrix.Add(a, b, ref c));
            Assert.Equal(new double[] { 11, 22, 33, 44 }, c.Values);
            Assert.Equal(1, Matrix.Sub(b, a, ref c));
            Assert.Equal(new double[] { 9, 18, 27, 36 }, c.Values);
            // The output matrix must match in size too, so a 3x2 target makes both static calls
            // return -1.
            Matrix wrong = new Matrix(3, 2);
            Assert.Equal(-1, Matrix.Add(a, b, ref wrong));
            Assert.Equal(-1, Matrix.Sub(a, b, ref wrong));
        }

        [Fact]
        public void MultAndTranspos()
        {
            // Row (1,2,3) times column (1,0,−1) is 1 − 3 = −2, and row (4,5,6) gives 4 − 6 = −2.
            Assert.Equal(1, Matrix.Mult(M(2, 3, 1, 2, 3, 4, 5, 6), M(3, 1, 1, 0, -1), out Matrix c));
            Assert.Equal(new double[] { -2, -2 }, c.Values);
            Assert.Equal(-1, Matrix.Mult(M(2, 3, 1, 2, 3, 4, 5, 6), M(2, 1, 1, 1), out _));

            Assert.Equal(1, Matrix.Transpos(M(2, 3, 1, 2, 3, 4, 5, 6), out Matrix t));
            Assert.Equal(3, t.Rows);
            // Row-major values of the transpose are column 1 (1,4), then column 2 (2,5), then
            // column 3 (3,6).
            Assert.Equal(new double[] { 1, 4, 2, 5, 3, 6 }, t.Values);
        }

        [Fact]
        public void Determinants()
        {
            Matrix two = M(2, 2, 2, 4, 6, 5), three = M(3, 3, 2, 0, 1, 1, 3, 2, 1, 1, 2), four = new Matrix(4, 4);
            // 2·5 − 4·6 = −14. For the 3x3, 2(3·2 − 2·1) − 0 + 1(1·1 − 3·1) = 8 − 2 = 6.
            Assert.Equal(-14, Matrix.Det(ref two), 9);
            Assert.Equal(6, Matrix.Det(ref three), 9);
            Assert.Equal(-31415, Matrix.Det(ref four));
            // Det1 must reach the same results and leave the matrix passed in unchanged, as the
            // check after it shows.
            Assert.Equal(-14, two.Det1(ref two), 9);
            Assert.Equal(6, three.Det1(ref three), 9);
            Assert.Equal(new double[] { 2, 4, 6, 5 }, two.Values);

            // A zero pivot makes Det1 swap rows, which flips the sign once per swap.
            Matrix swap2 = M(2, 2, 0, 1, 1, 0), swap3 = M(3, 3, 0, 1, 0, 1, 0, 0, 0, 0, 1);
            // Each matrix needs one row swap to clear a zero pivot, so the diagonal product, 1, is
            // negated to −1.
            Assert.Equal(-1, swap2.Det1(ref swap2), 9);
            Assert.Equal(-1, swap3.Det1(ref swap3), 9);

            // A column that is zero from the pivot down gives 0 and triangulates without a swap.
            Matrix flat = M(3, 3, 1, 2, 3, 2, 4, 6, 3, 6, 10);
            // Row 2 is twice row 1. After subtracting 2·row 1 and 3·row 1, the second row is all
            // zeros and the determinant is 0. Shangsanjiao writes that triangle back as (1,2,3),
            // (0,0,0), (0,0,1).
            Assert.Equal(0, flat.Det1(ref flat));
            Assert.Equal(new double[] { 1, 2, 3, 2, 4, 6, 3, 6, 10 }, flat.Values);
            flat.Shangsanjiao(ref flat);
            Assert.Equal(new double[] { 1, 2, 3, 0, 0, 0, 0, 0, 1 }, flat.Values);
        }

        [Fact]
        public void InversesGiveIdentity()
        {
            Matrix a = M(3, 3, 2, 0, 1, 1, 3, 2, 1, 1, 2);
            double[] identity = { 1, 0, 0, 0, 1, 0, 0, 0, 1 };

            // Each inverse is checked by multiplying it with a and comparing the product to the
            // identity within 1e-9.
            Assert.Equal(1, Matrix.Inverse1(a, out Matrix inverse1));
            Matrix.Mult(a, inverse1, out Matrix product);
            Assert.Equal(identity, product.Values, new Near());
            // A singular matrix, whose second row is twice the first, and a non-square one must
            // both make Inverse1 return -1.
            Assert.Equal(-1, Matrix.Inverse1(M(2, 2, 1, 2, 2, 4), out _));
            Assert.Equal(-1, Matrix.Inverse1(M(2, 3, 1, 2, 3, 4, 5, 6), out _));

            Matrix.Inverse(a, out Matrix inverse);
            Matrix.Mult(a, inverse, out product);
            Assert.Equal(identity, product.Values, new Near());
            // For [[4,7],[2,6]] the determinant is 24 − 14 = 10, so the inverse is
            // [[6,−7],[−2,4]]/10.
            Matrix.Inverse(M(2, 2, 4, 7, 2, 6), out inverse);
            Assert.Equal(new[] { 0.6, -0.7, -0.2, 0.4 }, inverse.Values, new Near());

            // The double[,] overload works on the plain array from Arrvals, and the result is
            // wrapped back into a Matrix.
            Matrix plain = new Matrix(3, 3, Matrix.Inverse(a.Arrvals));
            Matrix.Mult(a, plain, out product);
            Assert.Equal(identity, product.Values, new Near());

            // This rigid transform rotates 90 degrees and translates by t = (5,7,2). Its inverse
            // has the transposed rotation and translation −Rᵀt = (−7,5,−2), and it must match
            // exactly.
            double[,] swap = Matrix.Inverse(new double[,] { { 0, -1, 0, 5 }, { 1, 0, 0, 7 }, { 0, 0, 1, 2 }, { 0, 0, 0, 1 } });
            Assert.Equal(new double[,] { { 0, 1, 0, -7 }, { -1, 0, 0, 5 }, { 0, 0, 1, -2 }, { 0, 0, 0, 1 } }, swap);
        }

        [Fact]
        public void OutWritesRows()
        {
            Matrix a = M(2, 2, 1, 2, 3, 4.5);
            // Each value is followed by four spaces and each row ends with CRLF. A matrix from the
            // parameterless constructor makes Out return null.
            Assert.Equal("1    2    \r\n3    4.5    \r\n", a.Out(ref a));
            Matrix empty = new Matrix();
            Assert.Null(a.Out(ref empty));
        }

        /// <summary>
        /// Treats doubles within 1e-9 as equal so whole arrays can be compared. The constant hash
        /// code leaves the decision to Equals alone.
        /// </summary>
        class Near : System.Collections.Generic.IEqualityComparer<double>
        {
            public bool Equals(double x, double y) => System.Math.Abs(x - y) < 1e-9;
            public int GetHashCode(double obj) => 0;
        }
    }
}
