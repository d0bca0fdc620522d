/*
 * Two small helpers for random drops: event arguments that carry an enumerable of result objects,
 * and a base object that creates a new instance of its own runtime type.
 */
using System.Collections.Generic;

namespace rds
{
    public class ResultEventArgs : System.EventArgs
    {
        public ResultEventArgs(IEnumerable<IRDSObject> result)
        {
            this.Result = result;
        }

        public IEnumerable<IRDSObject> Result
        {
            get;
            private set;
        }
    }

    public class RDSCreatableObject : RDSObject, IRDSObject, IRDSObjectCreator
    {
        public RDSCreatableObject()
        { }

        public virtual IRDSObject rdsCreateInstance()
        {
            // Uses the runtime type, so each subclass needs a public parameterless constructor.
            return (IRDSObject)System.Activator.CreateInstance(this.GetType());
        }
    }
}
