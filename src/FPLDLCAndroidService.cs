using Miviro.Engine.Bll;

/// <summary>
/// An empty DLC service that will always claim that no DLC is installed
/// or owned.  If used on a supported platform these methods will always
/// report that no DLC is owned and any ownership claim will automatically
/// fail and result in the handler being invoked with a value of false.
/// </summary>
public class FPLDLCAndroidService : DlcService {

	/// <summary>
	/// Left empty, so no DLC records are ever built from the manifest file.
	/// </summary>
	protected override void ConstructRecords( string manifestFilePath )
	{
		//empty implementation!
	}

	/// <summary>
	/// Always false, so every DLC reads as not owned whatever the id.
	/// </summary>
	public override bool GetDlcOwned( int dlcId )
	{
		Logging.LogWarning( "EmptyDlcService.GetDlcOwned - this method intentionally returns false!" );
		return false;
	}

	/// <summary>
	/// The handler is called at once with false; callers must not wait for any later callback.
	/// </summary>
	public override void SetDlcOwned( int dlcId, bool owned, SetDlcOwnedCompletionHandler handler )
	{
		Logging.LogWarning( "EmptyDlcService.SetDlcOwned - this method intentionally fails!" );
		handler( false );
	}

	/// <summary>
	/// Always false, so every DLC reads as not installed whatever the id.
	/// </summary>
	public override bool GetDlcInstalled( int dlcId )
	{
		Logging.LogWarning( "EmptyDlcService.GetDlcInstalled - this method intentionally returns false!" );
		return false;
	}

	/// <summary>
	/// The handler is called at once with false, the same as SetDlcOwned.
	/// </summary>
	public override void SetDlcInstalled( int dlcId, bool installed, SetDlcInstalledCompletionHandler handler )
	{
		Logging.LogWarning( "EmptyDlcService.SetDlcInstalled - this method intentionally fails!" );
		handler( false );
	}

}
