/*
 * Serializable base that gives each instance a fresh random Guid Id, which callers may overwrite.
 */
using System;

namespace GarroVan.Core.Data.Base
{
    [Serializable]
    public abstract class LsObject
    {
        public Guid Id { get; set; } = Guid.NewGuid();
    }
}
