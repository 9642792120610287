namespace MilEnv
{
    public class MilEnvAnchor
    {
    }
}
