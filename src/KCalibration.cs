/*
 * Builds a 2D rigid transform from a rotation angle and a translation.
 */
using System;
using System.Collections.Generic;

namespace DradaZo
{
    /// <summary>
    /// 标定类
    /// </summary>
    public class KCalibration
    {
        /// <summary>
        /// 向量角度转换为Rigid变换
        /// </summary>
        /// <param name="cntx"></param>向量起始x
        /// <param name="cnty"></param>向量起始y
        /// <param name="angle"></param>向量角度
        /// <param name="hommat2d"></param>
        public void VectorAngleToRigidXY(double cntx, double cnty, double angle, out List<double> hommat2d)
        {
            double cosrad, sinrad, r02, r12;
            
            double rad = Algorithm.Utility.ToRad(angle);
            cosrad = Math.Cos(rad);
            sinrad = Math.Sin(rad);

            r02 = cntx;
            r12 = cnty;
            // Row-major 3x3 with rotation by angle and translation (cntx, cnty). Example: a
            // quarter turn with (5, 2) gives [≈0, -1, 5, 1, ≈0, 2, 0, 0, 1].
            hommat2d = new List<double> { cosrad, -sinrad, r02, sinrad, cosrad, r12, 0, 0, 1 };

        }
        
    }
}
