/*
 * Bridges the untyped IExtendedWorkspaceParameterWrapper interface to strongly typed subclasses:
 * the explicit interface members report typeof(TParameter) and forward get and load calls to the
 * two abstract typed methods, which subclasses implement.
 */
using System;

namespace BRARIVIA.Docking.ViewModels.Workspaces
{
    public abstract class ExtendedWorkspaceParameterWrapperBase<TParameter> : IExtendedWorkspaceParameterWrapper where TParameter : class
    {
        private readonly Type _type;

        protected ExtendedWorkspaceParameterWrapperBase()
        {
            _type = typeof(TParameter);
        }

        Type IExtendedWorkspaceParameterWrapper.ParameterType => _type;

        object IExtendedWorkspaceParameterWrapper.GetParameter(WorkspaceViewModel workspace)
        {
            return GetParameter(workspace);
        }

        void IExtendedWorkspaceParameterWrapper.LoadParameter(object parameter, WorkspaceViewModel workspace)
        {
            // The cast throws InvalidCastException when parameter is not a TParameter; null passes
            // through uncast-checked because TParameter is constrained to a class.
            LoadParameter((TParameter)parameter, workspace);
        }

        protected abstract TParameter GetParameter(WorkspaceViewModel workspace);

        protected abstract void LoadParameter(TParameter parameter, WorkspaceViewModel workspace);
    }
}
