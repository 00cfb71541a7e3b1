namespace BRARIVIA.Docking.ViewModels
{
	/// <summary>
	/// Where a new parameter comes from.
	/// </summary>
	public enum ParameterSource
	{
		/// <summary>
		/// Создание новой панели.
		/// </summary>
		Create,

		/// <summary>
		/// Parameter read back from a saved workspace.
		/// </summary>
		Restore,

		/// <summary>
		/// Parameter taken from a saved template.
		/// </summary>
		Template,

		/// <summary>
		/// The panel's instrument was changed.
		/// </summary>
		InstrumentChanged
	}

    public enum ParameterTargets
    {
        /// <summary>
        /// Параметры для клонированной панели.
        /// </summary>
        Clone,

        /// <summary>
        /// Параметры для сохранения.
        /// </summary>
        Save,
		/// <summary>
		/// Параметры для шаблона.
		/// </summary>
		Template,

		/// <summary>
		/// Parameters for the model behind the panel, kept apart from the panel's own instance.
		/// </summary>
		BackingModel,

		/// <summary>
		/// Parameters the platform reads for itself.
		/// </summary>
		System
	}

	/// <summary>
	/// Panel view models with a typed parameter that is set from a source and read back for a
	/// target.
	/// </summary>
	public interface IParameterizedViewModel<TParameter>
	{
		void ParameterOnChanged(ParameterSource source, TParameter parameter);
		TParameter GetParameter(ParameterTargets target);
	}
}
