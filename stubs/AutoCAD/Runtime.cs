// Stand-in for AutoCAD's managed runtime and geometry types (Autodesk.AutoCAD.Runtime,
// Autodesk.AutoCAD.Geometry): only the members the plug-in calls.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>What the host creates and calls when it loads an assembly holding it.</summary>
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    /// <summary>Marks a method the host runs when its name is typed.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }
        public string GlobalName { get; }
    }

    public enum ErrorStatus { OK, KeyNotFound, InvalidInput, NotApplicable }

    /// <summary>The error the host API throws.</summary>
    public class Exception : System.Exception
    {
        public Exception(ErrorStatus status, string message) : base(status + ": " + message) { ErrorStatus = status; }
        public ErrorStatus ErrorStatus { get; }
    }
}

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point2d : IEquatable<Point2d>
    {
        public Point2d(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
        public Point2d MultiplyBy(double factor) { return new Point2d(X * factor, Y * factor); }
        public bool Equals(Point2d other) { return X == other.X && Y == other.Y; }
        public override bool Equals(object obj) { return obj is Point2d && Equals((Point2d)obj); }
        public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode(); }
        public static bool operator ==(Point2d a, Point2d b) { return a.Equals(b); }
        public static bool operator !=(Point2d a, Point2d b) { return !a.Equals(b); }
        public override string ToString() { return "(" + X + "," + Y + ")"; }
    }

    public struct Point3d
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }
}
