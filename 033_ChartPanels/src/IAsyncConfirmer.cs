/*
 * Async yes/no prompts for close, delete, save and reset; each takes any object and resolves to a
 * bool.
 */
using System.Threading.Tasks;

internal interface IAsyncConfirmer
{
	Task<bool> ConfirmClose(object p0);

	Task<bool> ConfirmDelete(object p0);

	Task<bool> ConfirmSave(object p0);

	Task<bool> ConfirmReset(object p0);
}
