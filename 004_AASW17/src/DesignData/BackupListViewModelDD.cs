/*
 * Offers a fixed list of three backup entries, each built from a zip file path, and treats the
 * first entry as the selection.
 */
namespace AASW17.DesignData;

using AASW15.Models;
using AASW15.Services;
using MITEVEX.Lang.Core;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;

public class BackupListViewModelDD
{
	IMemoriesService _MemoriesService;
    ObservableCollection<BackupItem> _Backups;
	BackupItem _BackupSelected;
    CancellationTokenSource _CancelToken;

	public BackupListViewModelDD()
	{
		_Backups = new ObservableCollection<BackupItem>();
        _CancelToken = new CancellationTokenSource();
    
		_Backups.Add(new BackupItem("D:\\temp\\j1\\J1_18001673_20230526_102933_34.zip"));
		_Backups.Add(new BackupItem("D:\\temp\\j1\\J1_98001673_20230426_102933_12.zip"));
		_Backups.Add(new BackupItem("D:\\temp\\j1\\J1_18001673_20230626_112933_0.zip"));
	}

	public ObservableCollection<BackupItem> Backups => _Backups;

	/// <summary>
	/// Not stored but recomputed on each read. It gives the first entry, or null when the list is
	/// empty, which makes SomethingSelected false.
	/// </summary>
	public BackupItem BackupSelected  => _Backups.FirstOrDefault();

    public bool SomethingSelected => BackupSelected != null;

	public bool Busy => false;
}
