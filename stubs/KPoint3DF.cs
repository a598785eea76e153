// Stand-in for _3DTech.KPoint3DF, the 3D point of an outside library that is not available here.
// It holds only what K3D calls: float X, Y, Z and the constructor (x, y, z).
namespace _3DTech
{
    public class KPoint3DF
    {
        public KPoint3DF(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
    }
}
