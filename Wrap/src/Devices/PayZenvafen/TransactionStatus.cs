/*
 * Numeric transaction states; the values skip 3 and 5 through 8.
 */
namespace Wrap.Devices.PayZenvafen;

internal enum TransactionStatus
{
        Created = 0,
        Processing = 1,
        Success = 2,
        Cancelled = 4,
        Deleted = 9
}
