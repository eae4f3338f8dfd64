/*
 * An abstract DLC record store: records are built from a manifest file, and each DLC id's owned
 * and installed flags are read at once and set with a callback reporting success.
 */
namespace Miviro.Engine.Bll
{
	public delegate void SetDlcOwnedCompletionHandler(bool success);
	public delegate void SetDlcInstalledCompletionHandler(bool success);

	public abstract class DlcService
	{
		protected abstract void ConstructRecords(string manifestFilePath);
		public abstract bool GetDlcOwned(int dlcId);
		public abstract void SetDlcOwned(int dlcId, bool owned, SetDlcOwnedCompletionHandler handler);
		public abstract bool GetDlcInstalled(int dlcId);
		public abstract void SetDlcInstalled(int dlcId, bool installed, SetDlcInstalledCompletionHandler handler);
	}
}
