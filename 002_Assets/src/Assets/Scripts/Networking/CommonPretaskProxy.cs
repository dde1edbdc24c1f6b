/*
 * Combines several pretasks into one that ConnectionTaskManager can run. Each override calls the
 * base behavior first and then every child in the order they were added. Resource unloading
 * happens only if this proxy and every child all agree to it.
 */
using System.Collections.Generic;

/// <summary>
/// 複数のプリタスクを一つのプリタスクとして実行する。
/// リソースはすべてのプリタスクが解放する時だけ解放する
/// </summary>
public class CommonPretaskProxy : ConnectionTask {

    private List<ConnectionTask> preTasks = new List<ConnectionTask>();

    public CommonPretaskProxy() {

    }

    public void AddPreTask(ConnectionTask preTask) {
        preTasks.Add(preTask);
    }

    /// <summary>
    /// Starts children in the order they were added; the base method is empty, so it is not called.
    /// </summary>
    public override void OnStartConnection() {
        foreach (ConnectionTask preTask in preTasks) {
            preTask.OnStartConnection();
        }
    }

    /// <summary>
    /// Any single child that declines keeps the asset bundles loaded. With no children, TrueForAll
    /// is true and only this proxy's own flags decide.
    /// </summary>
    internal override bool willUnloadAssetBundle() {
        return base.willUnloadAssetBundle() && preTasks.TrueForAll((t) => t.willUnloadAssetBundle());
    }

    internal override bool willUnloadTexture() {
        return base.willUnloadTexture() && preTasks.TrueForAll((t) => t.willUnloadTexture());
    }

    /// <summary>
    /// Puts this proxy's own requests first, then each child's requests in order, so they are sent
    /// in that sequence.
    /// </summary>
    internal override List<APIRequestBase> TakeRequests() {
        List<APIRequestBase> list = base.TakeRequests();
        foreach (ConnectionTask preTask in preTasks) {
            list.AddRange(preTask.TakeRequests());
        }
        return list;
    }

    /// <summary>
    /// Runs this proxy's own deferred callbacks before each child's callbacks.
    /// </summary>
    internal override void RunCachedResults() {
        base.RunCachedResults();
        foreach (ConnectionTask preTask in preTasks) {
            preTask.RunCachedResults();
        }
    }
}
