/// <summary>
/// Scroller data of a scroller whose cells differ: each cell names the prefab its view is made
/// from.
/// </summary>
public abstract class MultiViewScrollerData : ScrollerDataBase
{
	public abstract string GetPrefabName();
}
