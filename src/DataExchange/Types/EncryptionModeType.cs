/*
 * A two-valued switch for encryption: Disabled is 0 and Enabled is 1.
 */
namespace DataExchange.Types
{
    public enum EncryptionModeType
    {
        Disabled = 0,
        Enabled = 1
    }
}
