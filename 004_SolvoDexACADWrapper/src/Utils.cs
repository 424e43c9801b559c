/*
 * One part of an abstract partial class; this part adds only an empty constructor.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace SolvoDex.ACAD.Wrapper
{
    /// <summary>
    /// 工具类
    /// </summary>
    public abstract partial class Utils
    {
        /// <summary>
        /// Callable only from derived class constructors, since the class is abstract.
        /// </summary>
        public Utils()
        {
        }
    }
}
