/// <summary>
/// Map node kinds; default value is Reward, since None is last.
/// </summary>
public enum MapNodeType {
    Reward,
    Quest,
    None
}
