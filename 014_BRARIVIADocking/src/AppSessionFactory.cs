/*
 * Resolves the current ISession from the global service locator on each call and keeps no state of
 * its own.
 */
using CommonServiceLocator;
using BRARIVIA.Docking.Providers;

namespace BRARIVIA.Docking;

public
    sealed
    class AppSessionFactory
{
    #region

    public
        ISession GetSession()
    {
        return ServiceLocator.Current.GetInstance<ISession>();
    }

    #endregion
}
