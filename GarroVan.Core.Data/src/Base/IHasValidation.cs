/*
 * Lets an object validate itself, returning its findings as strings.
 */
using System.Collections.Generic;

namespace GarroVan.Core.Data.Base
{
    public interface IHasValidation
    {
        List<string> Validate();
    }

}
