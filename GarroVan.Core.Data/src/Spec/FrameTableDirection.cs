/*
 * Selects whether positions rise (AftToFore) or fall (ForeToAft) as frame numbers increase.
 */
using System;

namespace GarroVan.Core.Data.Spec
{
    [Serializable]
    public enum FrameTableDirection
    {
        AftToFore,
        ForeToAft
    }
}
