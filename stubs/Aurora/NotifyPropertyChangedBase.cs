namespace Aurora.View
{
    public class NotifyPropertyChangedBase
    {
    }
}
