/*
 * Contracts for octree lookup: a branch exposes bounds and midpoints on each axis, and a location
 * reports its zone in a branch, A to H or Multiple.
 */
using Rhino.Geometry;

namespace ZenviNia.Geometry
{
  public interface ICoincident<T>
  {
    bool Coincident(T other, double tol);
    bool Coincident(T other, double xyTol, double zTol);
  }

  public interface ILocation
  {
    Point3d Location { get; }
    OcTreeZone Zone(IOcTreeBranch branch);
  }

  public interface IOcTreeBranch
  {
    double X0 { get; }
    double X1 { get; }
    double Y0 { get; }
    double Y1 { get; }
    double Z0 { get; }
    double Z1 { get; }
    double XMid { get; }
    double YMid { get; }
    double ZMid { get; }
  }

  public interface NodeGeometry<T> : ICoincident<T>, ILocation
  {
    /// <summary>
    /// The new modifier hides the inherited single-tolerance Coincident, so implementers supply a
    /// separate member for this interface.
    /// </summary>
    new bool Coincident(T other, double tol);
  }

  public enum OcTreeZone
  {
    A,
    B,
    C,
    D,
    E,
    F,
    G,
    H,
    Multiple,
  }
}
