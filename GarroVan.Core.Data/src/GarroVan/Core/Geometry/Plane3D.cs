using System;



namespace GarroVan.Core.Geometry
{
    /// <summary>
    /// A representation of a plane in 3-Dimensions.
    /// </summary>
    [Serializable]
    public class Plane3D
    {
        #region Fields
        Vector3D normal;
        Point3D position;
        /// <summary>
        /// Normalised plane equation a*x + b*y + c*z + d = 0, filled only by the two-argument
        /// constructor; the parameterless one leaves all four at zero.
        /// </summary>
        double a, b, c, d;
        #endregion

        public Plane3D()
        {
        }

        #region Constructorts
        /// <summary>
        /// Class constructor for a <see cref="Plane3D"/> object.
        /// </summary>
        /// <param name="p0"></param>
        /// <param name="n"></param>
        public Plane3D(Point3D p0, Vector3D n)
        {
            //Normalize normal
            this.Position = p0;
            this.Normal = n;
            // A zero normal makes w zero, so a, b and c become NaN and every later side test
            // returns false.
            double w = Math.Sqrt(n.X * n.X + n.Y * n.Y + n.Z * n.Z);
            this.a = n.X / w;
            this.b = n.Y / w;
            this.c = n.Z / w;
            // d is chosen so the equation is zero at p0, e.g. normal (0,0,2) through (0,0,3) gives
            // c = 1 and d = -3.
            this.d = -(this.a * p0.X + this.b * p0.Y + this.c * p0.Z);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the normal of the <see cref="Plane3D"/> object.
        /// </summary>
        public Vector3D Normal
        {
            get { return this.normal; }
            set { this.normal = value; }
        }

        /// <summary>
        /// Gets or sets the position of the <see cref="Plane3D"/> object.
        /// </summary>
        public Point3D Position
        {
            get { return this.position; }
            set { this.position = value; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Gets the intersection between a <see cref="Plane3D"/> object and a vector described by 
        /// its two endpoints.
        /// </summary>
        /// <param name="la">1st endpoint.</param>
        /// <param name="lb">2nd endpoint.</param>
        /// <returns>The intersection point as if the line was infinite. Null is returned if the line is parallell with the plane or if the plane is degenerative (normal = (0,0,0)).</returns>
        public Point3D? LineIntersection(Point3D la, Point3D lb)
        {
            Vector3D U = lb - la;
            // D and N use the raw normal, so its length cancels out in D / N and need not be unit
            // length.
            double D = Vector3D.DotProduct(this.position - la, this.normal);
            double N = Vector3D.DotProduct(U, this.normal);
            // Already covered by the next check on N alone; a line lying in the plane also gives
            // null.
            if (D.Equals(0) && N.Equals(0)) return null;
            if (N.Equals(0)) return null;
            // D / N is the line parameter, so the result may lie outside the segment la to lb.
            return la + (D / N) * U;
        }

        /// <summary>
        /// Gets the z value intersection between a <see cref="Plane3D"/> object and a vector in z direction described by 
        /// its x and y position.
        /// </summary>
        /// <param name="x">x position for the line.</param>
        /// <param name="y">y position for the line.</param>
        /// <returns>The z position of the intersection point as if the line was infinite. The z of a default point is returned if the line is parallell with the plane or if the plane is degenerative (normal = (0,0,0)).</returns>
        public double GetZAt(double x, double y)
        {
            // The endpoints only fix the line direction, since the intersection treats it as
            // infinite; when there is no intersection the default point gives Z = 0.
            return LineIntersection(new Point3D(x, y, -200), new Point3D(x, y, +200)).GetValueOrDefault().Z;
        }

        /// <summary>
        /// Determines if a point is on the same side of the <see cref="Plane3D"/> as the plane normal.
        /// </summary>
        /// <param name="p">The point to test.</param>
        /// <returns>true if the point is on the same side as the normal or exactly on the plane, false if the point is on the other side.</returns>
        public bool IsPointOnVectorSide(Point3D p)
        {
            // Uses the normalised coefficients, so the value is the signed distance to the plane;
            // zero counts as the normal side.
            return (this.a * p.X + this.b * p.Y + this.c * p.Z + this.d >= 0);
        }

        /// <summary>
        /// Gets the intersection between a <see cref="Plane3D"/> object and a vector described by 
        /// its two endpoints.
        /// </summary>
        /// <param name="p0">1st endpoint.</param>
        /// <param name="p1">2nd endpoint.</param>
        /// <returns>The intersection point as if the line was segment. Null is returned if the line doesn't intersect with the plane.</returns>
        public Point3D? LineSegmentIntersection(Point3D p0, Point3D p1)
        {
            bool s0 = IsPointOnVectorSide(p0);
            bool s1 = IsPointOnVectorSide(p1);
            // A point lying exactly on the plane counts as the normal side, so a segment touching
            // the plane from that side returns null.
            if (s0 != s1) return LineIntersection(p0, p1);
            return null;
        }

        /// <summary>
        /// Creates a negated/inversed copy of the <see cref="Plane3D"/> object.
        /// </summary>
        /// <returns>Negated copy.</returns>
        public Plane3D Negate()
        {
            // Rebuilt through the constructor so the coefficients are recomputed for the flipped
            // normal.
            return new Plane3D(this.position, new Vector3D(-this.Normal.X, -this.Normal.Y, -this.Normal.Z));
        }

        #endregion
    }


}
