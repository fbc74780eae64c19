/*
 * Empty abstract base class whose subclasses get the IFields interface.
 */
using Efir.DataHub.Models.Models;

namespace RennoTra.Models
{
    public abstract class BaseRevaluationModel : IFields
    {
        protected BaseRevaluationModel()
        {

        }
    }
}
