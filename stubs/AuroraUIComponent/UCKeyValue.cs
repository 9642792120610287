namespace AuroraUIComponent.UserControls
{
    public class UCKeyValue : System.Windows.Controls.UserControl
    {
    }
}
