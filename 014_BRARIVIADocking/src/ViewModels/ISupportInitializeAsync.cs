/*
 * An InitializeAsync task paired with an IsInitialized flag.
 */
using System.Threading.Tasks;

namespace BRARIVIA.Docking.ViewModels
{
	public interface ISupportInitializeAsync
	{
		bool IsInitialized { get; }
		Task InitializeAsync();
	}
}
