// Stand-in for RhinoCommon (the Rhino 3D SDK, not served by any registry):
// Rhino.DocObjects.Tables.GroupTable, the groups of a document (RhinoDoc.Groups).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.DocObjects.Tables
{
    public class GroupTable
    {
        readonly List<Group> groups = new List<Group>();

        internal GroupTable()
        {
        }

        /// <summary>
        /// Adds a group of the given objects and returns its index. A null name gets a default
        /// name ("Group01", ...).
        /// </summary>
        public int Add(string groupName, IEnumerable<Guid> objectIds)
        {
            groups.Add(new Group(groupName ?? $"Group{groups.Count + 1:00}", objectIds?.ToList() ?? new List<Guid>()));
            return groups.Count - 1;
        }

        /// <summary>Deletes the group (its objects stay); false for an unknown or deleted group.</summary>
        public bool Delete(int groupIndex)
        {
            if (groupIndex < 0 || groupIndex >= groups.Count || groups[groupIndex].IsDeleted)
                return false;
            groups[groupIndex].IsDeleted = true;
            return true;
        }

        sealed class Group
        {
            internal Group(string name, List<Guid> members)
            {
                Name = name;
                Members = members;
            }

            internal string Name { get; }
            internal List<Guid> Members { get; }
            internal bool IsDeleted { get; set; }
        }
    }
}
