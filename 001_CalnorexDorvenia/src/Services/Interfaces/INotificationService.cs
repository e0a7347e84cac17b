/*
 * Declares handling of a received notification result and a sync attempt.
 */
using System.Threading.Tasks;
using Calnorex.Dorvenia.Model.CustomObjects;

namespace Calnorex.Dorvenia.Services.Interfaces
{
	public interface INotificationService
	{
		Task OnNotificationReceived(NotificationResult data);
        Task TryToSync();
	}
}
