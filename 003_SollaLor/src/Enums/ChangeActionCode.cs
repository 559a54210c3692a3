/*
 * Kinds of change to a record: none, delete, insert or update.
 */
namespace SollaLor.Enums
{
    public enum ChangeActionCode
    {
        None = 0,
        Delete = 1,
        Insert = 2,
        Update = 3
    }
}
