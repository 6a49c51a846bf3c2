namespace AlnoZa.YouTubeResources.Properties
{
    /// <summary>Owner of the pictures resource set "AlnoZa.YouTubeResources.Properties.Resources" (none ship: the look-ups find nothing).</summary>
    internal class Resources
    {
    }
}
