/*
 * Asynchronous hook a view model implements, returning a bool, before navigation.
 */
using System.Threading.Tasks;

namespace com.fennozo.CRS.Windows.ViewModels;

public interface IPreNavigateCallback
{
	public Task<bool> PreNavigateCallback();
}
