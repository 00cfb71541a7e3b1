/*
 * Kind of user account, as IAccountInfoProvider.AccountType reports it.
 */
namespace BRARIVIA.Core.Server;

public enum AccountTypes
{
    Demo,
    Live,
    ExtendedDemo,
    Study,
    Trial
}
