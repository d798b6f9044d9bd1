// Stand-in for MahApps.Metro's NumericInput: which input NumericUpDown accepts.
using System;

namespace MahApps.Metro.Controls
{
    [Flags]
    public enum NumericInput
    {
        None = 0,
        Numbers = 2,
        Decimal = 4,
        All = Numbers | Decimal
    }
}
