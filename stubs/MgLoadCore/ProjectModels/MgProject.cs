// Stand-in for MgLoadCore (the hydrostatics and mesh library, not served by any registry): the calculation project.
using System;
using MgLoadCore.DataModels;

namespace MgLoadCore.ProjectModels
{
    [Serializable]
    public class MgProject
    {
        public Ship Ship { get; private set; }

        public void SetShip(Ship ship)
        {
            Ship = ship;
        }
    }
}
