// Stand-in for MgLoadCore (the hydrostatics and mesh library, not served by any registry): a compartment of the calculation model.
using System;
using System.Collections.Generic;
using MgLoadCore.Geometry;

namespace MgLoadCore.DataModels
{
    /// <summary>
    /// A closed triangle mesh (Positions, Indices read in threes) and its permeability in percent.
    /// </summary>
    [Serializable]
    public class Compartment
    {
        public string ID { get; set; }
        public List<int> Indices { get; set; }
        public List<Point3D> Positions { get; set; }
        public double Perm { get; set; }
    }
}
