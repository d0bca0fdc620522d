// Stand-in for the RDS drop-table library (rds): the base object and interfaces that src/rds/ builds on.
namespace rds
{
    public interface IRDSObject { }

    public interface IRDSObjectCreator : IRDSObject
    {
        IRDSObject rdsCreateInstance();
    }

    public class RDSObject : IRDSObject { }
}
