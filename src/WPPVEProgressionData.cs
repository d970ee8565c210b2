public class WPPVEProgressionData
{
}
