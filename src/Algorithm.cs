/*
 * Holds one shared instance each of KMetrology, KUtility, KInteration, K3D, KFilter, KCalibration
 * and KProcess behind static properties. K3D and KCalibration get their angle conversions through
 * Algorithm.Utility.
 */
using System;

namespace DradaZo
{
    [Serializable]
    public class Algorithm
    {
       private static KUtility _Utility;
       private static KInteration _Interation;
       private static KMetrology _Metrology;
       private static KProcess _Process;
       private static K3D _Al3D;
       private static KFilter _Filter;

       private static KCalibration _Calibration;

       private static readonly Algorithm _Algorithm = null;
       public static Algorithm Instance => _Algorithm;
       
       public static KMetrology Metrology => _Metrology;
       public static KInteration Interation => _Interation;
       public static KProcess Process => _Process;
       public static KUtility Utility 
       {
            get 
            {
                return _Utility;
            }
       }
       public static K3D Al3D => _Al3D;
       public static KFilter Filter => _Filter;
       public static KCalibration Calibration => _Calibration;

       /// <summary>
       /// Runs once, before the first use of any static member, so every property returns the same
       /// instance for the life of the process.
       /// </summary>
       static Algorithm()
       {
            _Algorithm = new Algorithm();
            _Metrology = new KMetrology();
            _Utility = new KUtility();
            _Interation = new KInteration();
            _Al3D = new K3D();
            _Filter = new KFilter();
            _Calibration = new KCalibration();
            _Process = new KProcess();
        }
    }
}
