namespace AlnoZa.AppFxApi
{
    /// <summary>The settings store as the program hands it to a plug-in.</summary>
    public interface IPropsCache
    {
    }
}
