/*
 * Converts between 7-element poses [x, y, z, rx, ry, rz, type] and 4x4 homogeneous matrices, and
 * builds composition, type conversion, inversion and point transforms on those two conversions.
 * Each pose operation goes from pose to matrix and works on the matrix; all of them except the
 * point transforms then convert back to a pose. Angles leave through Algorithm.Utility.ToDeg and
 * enter through ToRad, so poses carry angles in the unit those helpers use. Type 0 and type 2
 * select two rotation orders, and the type travels as the seventh element.
 */
using _3DTech;
using System;
using System.Collections.Generic;

namespace DradaZo
{
    public class K3D
    {
        /// <summary>
        /// 齐次矩阵转换位姿
        /// </summary>
        /// <param name="hommat3d"></param>
        /// <param name="pose"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool HomMat3dToPose(double[,] hommat3d, out double[] pose, int type = 0)
        {
            // Reads the angles from the upper-left 3x3 block and the translation from column 3.
            // Type 0 assumes R = Rx·Ry·Rz, as PoseToHomMat3d builds it, and type 2 assumes R =
            // Rz·Ry·Rx. Any other type leaves all three angles at zero but still copies the
            // translation and the type. On a false return, pose stays the zeroed 7-element array.
            pose = new double[7];
            double rx = 0;
            double ry = 0;
            double rz = 0;
            double cb = 0;
            double sb = 0;
            double cg = 0;
            double sg = 0;
            double r00 = 0;

            try
            {
                // Length counts all elements, so a 4x4 passes and a 3x3 (9) fails. A 16-element
                // array of another shape throws on indexing and is caught below.
                if (hommat3d.Length < 16)
                    return false;

                if (type == 0)
                {
                    r00 = hommat3d[0, 2];
                    // In this order R[0,2] = sin(ry), so ±1 means ry = ±π/2 and rx and rz are
                    // coupled. Only their sum or difference can be recovered, so rz is fixed at 0
                    // and rx takes the whole angle from row 2.
                    if (Math.Abs(r00 - 1) < 1e-6)
                    {
                        rx = Math.Atan2(hommat3d[2, 1], -hommat3d[2, 0]);
                        ry = (Math.PI / 2);
                        rz = 0;
                    }
                    else if (Math.Abs(r00 + 1) < 1e-6)
                    {
                        rx = Math.Atan2(hommat3d[2, 1], hommat3d[2, 0]);
                        ry = (-1 * Math.PI / 2);
                        rz = 0;
                    }
                    else
                    {
                        rx = Math.Atan2(-hommat3d[1, 2], hommat3d[2, 2]);
                        rz = Math.Atan2(-hommat3d[0, 1], hommat3d[0, 0]);
                        cg = Math.Cos(rx);
                        sg = Math.Sin(rx);
                        // cos(ry) is recovered either as R[2,2]/cos(rx) or as -R[1,2]/sin(rx). The
                        // larger divisor is at least about 0.707 in magnitude. Example: the
                        // identity gives rx = rz = 0, cg = 1 and ry = atan2(0, 1) = 0.
                        if (Math.Abs(cg) > Math.Abs(sg))
                            ry = Math.Atan2(hommat3d[0, 2], hommat3d[2, 2] / cg);
                        else
                            ry = Math.Atan2(hommat3d[0, 2], -hommat3d[1, 2] / sg);
                    }
                }
                else if (type == 2)
                {
                    // In the Rz·Ry·Rx order R[2,0] = -sin(ry), so +1 means ry = -π/2 and -1 means
                    // +π/2. rz is again fixed at 0, and rx absorbs the coupled angle from row 0.
                    r00 = hommat3d[2, 0];
                    if (Math.Abs(r00 - 1) < 1e-6)
                    {
                        rx = Math.Atan2(-hommat3d[0, 1], -hommat3d[0, 2]);
                        ry = (-1 * Math.PI / 2);
                        rz = 0;
                    }
                    else if (Math.Abs(r00 + 1) < 1e-6)
                    {
                        rx = Math.Atan2(hommat3d[0, 1], hommat3d[0, 2]);
                        ry = (Math.PI / 2);
                        rz = 0;
                    }
                    else
                    {
                        rx = Math.Atan2(hommat3d[2, 1], hommat3d[2, 2]);
                        rz = Math.Atan2(hommat3d[1, 0], hommat3d[0, 0]);
                        // Same divisor choice as for type 0, but taken on rz, because R[0,0] and
                        // R[1,0] are cos(ry) times cos(rz) and sin(rz).
                        cb = Math.Cos(rz);
                        sb = Math.Sin(rz);
                        if (Math.Abs(cb) > Math.Abs(sb))
                            ry = Math.Atan2(-hommat3d[2, 0], hommat3d[0, 0] / cb);
                        else
                            ry = Math.Atan2(-hommat3d[2, 0], hommat3d[1, 0] / sb);
                    }
                }

                // The conversion runs once after all the atan2 work, so every branch reports
                // angles in the unit that PoseToHomMat3d later feeds to ToRad.
                rx = Algorithm.Utility.ToDeg(rx);
                ry = Algorithm.Utility.ToDeg(ry);
                rz = Algorithm.Utility.ToDeg(rz);

                pose = new double[] { hommat3d[0, 3], hommat3d[1, 3], hommat3d[2, 3], rx, ry, rz, type };
            }
            catch
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// 位姿转换为齐次矩阵
        /// </summary>
        /// <param name="pose">位置姿态</param>
        /// <param name="hommat3d">齐次矩阵</param>
        /// <returns></returns>
        public bool PoseToHomMat3d(double[] pose, out double[,] hommat3d)
        {
            // pose needs at least 7 elements; a null or shorter array throws inside the try and
            // gives false. pose[6] is matched with a 1e-6 tolerance. Any other type value leaves
            // the rotation block zero but still returns true. Example: type 0 with only rz a
            // quarter turn gives R = [[0,-1,0],[1,0,0],[0,0,1]].
            hommat3d = new double[4, 4];
            try
            {
                for (int i = 0; i < 3; i++)
                    hommat3d[i, 3] = pose[i];

                double rx = Algorithm.Utility.ToRad(pose[3]);
                double ry = Algorithm.Utility.ToRad(pose[4]);
                double rz = Algorithm.Utility.ToRad(pose[5]);

                //ZYX位姿
                if (Math.Abs(pose[6] - 0) < 1e-6)
                {
                    hommat3d[0, 0] = Math.Cos(ry) * Math.Cos(rz);
                    hommat3d[0, 1] = -Math.Cos(ry) * Math.Sin(rz);
                    hommat3d[0, 2] = Math.Sin(ry);

                    hommat3d[1, 0] = Math.Sin(rx) * Math.Sin(ry) * Math.Cos(rz) + Math.Cos(rx) * Math.Sin(rz);
                    hommat3d[1, 1] = -Math.Sin(rx) * Math.Sin(ry) * Math.Sin(rz) + Math.Cos(rx) * Math.Cos(rz);
                    hommat3d[1, 2] = -Math.Sin(rx) * Math.Cos(ry);

                    hommat3d[2, 0] = -Math.Cos(rx) * Math.Sin(ry) * Math.Cos(rz) + Math.Sin(rx) * Math.Sin(rz);
                    hommat3d[2, 1] = Math.Cos(rx) * Math.Sin(ry) * Math.Sin(rz) + Math.Sin(rx) * Math.Cos(rz);
                    hommat3d[2, 2] = Math.Cos(rx) * Math.Cos(ry);
                }
                else if (Math.Abs(pose[6] - 2) < 1e-6)
                {
                    //XYZ位姿
                    hommat3d[0, 0] = Math.Cos(rz) * Math.Cos(ry);
                    hommat3d[0, 1] = Math.Cos(rz) * Math.Sin(ry) * Math.Sin(rx) - Math.Sin(rz) * Math.Cos(rx);
                    hommat3d[0, 2] = Math.Cos(rz) * Math.Sin(ry) * Math.Cos(rx) + Math.Sin(rz) * Math.Sin(rx);

                    hommat3d[1, 0] = Math.Sin(rz) * Math.Cos(ry);
                    hommat3d[1, 1] = Math.Sin(rz) * Math.Sin(ry) * Math.Sin(rx) + Math.Cos(rz) * Math.Cos(rx);
                    hommat3d[1, 2] = Math.Sin(rz) * Math.Sin(ry) * Math.Cos(rx) - Math.Cos(rz) * Math.Sin(rx);

                    hommat3d[2, 0] = -Math.Sin(ry);
                    hommat3d[2, 1] = Math.Cos(ry) * Math.Sin(rx);
                    hommat3d[2, 2] = Math.Cos(ry) * Math.Cos(rx);
                }

                // The bottom row is written after either branch, so the result is homogeneous
                // whichever rotation order ran.
                hommat3d[3, 0] = 0;
                hommat3d[3, 1] = 0;
                hommat3d[3, 2] = 0;
                hommat3d[3, 3] = 1;
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 计算两个齐次矩阵的叠加
        /// </summary>
        /// <param name="hom1"></param>
        /// <param name="hom2"></param>
        /// <param name="hom"></param>
        /// <returns></returns>
        public bool AffineTransHomMat3d(double[,] hom1, double[,] hom2, out double[,] hom)
        {
            // Produces hom = hom1·hom2. Applied to a point, hom2 acts first and hom1 then maps the
            // result into its own frame. The inputs are only read, and hom is always a new array.
            hom = new double[4, 4];
            if (hom1.Length != hom2.Length)
                return false;
            if (hom1.Length != 16)
                return false;

            double[,] local1 = new double[4, 4];
            double[,] local2 = new double[4, 4];
            double[,] temp = new double[4, 4];
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    local1[i, j] = hom1[i, j];
                    local2[i, j] = hom2[i, j];
                }
            }

            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    temp[i, j] = local1[i, 0] * local2[0, j] + local1[i, 1] * local2[1, j] + local1[i, 2] * local2[2, j] + local1[i, 3] * local2[3, j];
                }
            }

            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    hom[i, j] = temp[i, j];
                }
            }

            return true;
        }

        /// <summary>
        /// 位置姿态叠加
        /// </summary>
        /// <param name="pose1"></param>
        /// <param name="pose2"></param>
        /// <param name="pose"></param>
        /// <returns></returns>
        public bool PoseCompose(double[] pose1, double[] pose2, out double[] pose)
        {
            // The result is pose2 applied within pose1's frame (M1·M2), returned in pose1's
            // rotation type. pose2's type only affects how its own matrix is built. Null inputs,
            // inputs whose length is not 7, or any failed step return false.
            pose = new double[7];
            if (pose1 == null || pose2 == null)
            {
                return false;
            }

            if (pose1.Length != 7 || pose2.Length != 7)
            {
                return false;
            }

            //转换为齐次矩阵
            double[,] hommat3d1;
            double[,] hommat3d2;
            double[,] hommat3d;
            bool status = false;

            status = PoseToHomMat3d(pose1, out hommat3d1);
            if (!status)
            {
                return false;
            }

            status = PoseToHomMat3d(pose2, out hommat3d2);
            if (!status)
            {
                return false;
            }

            status = AffineTransHomMat3d(hommat3d1, hommat3d2, out hommat3d);
            if (!status)
            {
                return false;
            }

            // The cast truncates, so pose1[6] should hold a whole 0 or 2 for the angles to be
            // recovered.
            status = HomMat3dToPose(hommat3d, out pose, (int)pose1[6]);
            if (!status)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 转换位姿到目标类型
        /// </summary>
        /// <param name="pose1"></param>
        /// <param name="pose2"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool ConvertPoseType(double[] pose1, out double[] pose2, int type = 0)
        {
            // Round-trips through the matrix. The same rotation and translation come back
            // expressed in the angle order chosen by type, for example a type 0 pose in and a type
            // 2 pose out.
            pose2 = new double[7];
            double[,] hommat3d;

            if (!PoseToHomMat3d(pose1, out hommat3d))
                return false;

            return HomMat3dToPose(hommat3d, out pose2, type);
        }

        /// <summary>
        /// 仿射变换点
        /// </summary>
        /// <param name="hom"></param>
        /// <param name="pt3dfs"></param>
        /// <param name="affpt3dfs"></param>
        /// <returns></returns>
        public bool AffineTransPoints3d(double[,] hom, List<KPoint3DF> pt3dfs, out List<KPoint3DF> affpt3dfs)
        {
            // Uses only the top three rows, so hom is treated as affine. Results are narrowed to
            // float, one per input point, in input order; an empty list gives an empty result.
            affpt3dfs = new List<KPoint3DF>();
            //计算点的变换
            float x = 0, y = 0, z = 0;
            for (int i = 0; i < pt3dfs.Count; i++)
            {
                x = (float)(hom[0, 0] * pt3dfs[i].X + hom[0, 1] * pt3dfs[i].Y + hom[0, 2] * pt3dfs[i].Z + hom[0, 3]);
                y = (float)(hom[1, 0] * pt3dfs[i].X + hom[1, 1] * pt3dfs[i].Y + hom[1, 2] * pt3dfs[i].Z + hom[1, 3]);
                z = (float)(hom[2, 0] * pt3dfs[i].X + hom[2, 1] * pt3dfs[i].Y + hom[2, 2] * pt3dfs[i].Z + hom[2, 3]);
                affpt3dfs.Add(new KPoint3DF(x, y, z));
            }
            return true;
        }

        /// <summary>
        /// 位姿转换点
        /// </summary>
        /// <param name="pose"></param>
        /// <param name="pt3dfs"></param>
        /// <param name="affpt3dfs"></param>
        /// <returns></returns>
        public bool PoseTransPoints3d(double[] pose, List<KPoint3DF> pt3dfs, out List<KPoint3DF> affpt3dfs)
        {
            affpt3dfs = new List<KPoint3DF>();
            double[,] hom;
            if (!PoseToHomMat3d(pose, out hom))
                return false;
            return AffineTransPoints3d(hom, pt3dfs, out affpt3dfs);
        }

        /// <summary>
        /// 求齐次矩阵的逆矩阵
        /// </summary>
        /// <param name="hom"></param>
        /// <param name="hominverse"></param>
        /// <returns></returns>
        public bool HomMat3dInverse(double[,] hom, out double[,] hominverse)
        {
            // Delegates to Matrix.Inverse and returns true.
            hominverse = Matrix.Inverse(hom);
            return true;
        }

        /// <summary>
        /// 根据位姿求出逆位姿
        /// </summary>
        /// <param name="pose"></param>
        /// <param name="poseinverse"></param>
        /// <returns></returns>
        public bool PoseInverse(double[] pose, out double[] poseinverse)
        {
            // Goes from pose to matrix, inverts the matrix and converts back to a pose in the
            // input's rotation type. Composing the result with pose gives zero rotation and zero
            // translation, up to rounding.
            poseinverse = new double[7];

            double[,] hommat3d;
            PoseToHomMat3d(pose, out hommat3d);

            double[,] hominverse;
            HomMat3dInverse(hommat3d, out hominverse);

            HomMat3dToPose(hominverse, out poseinverse, (int)pose[6]);
            return true;
        }
    }
}
