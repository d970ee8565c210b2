public class WPMultiplayerData
{
}
