namespace AlreTro.Api
{
    /// <summary>
    /// One parsed link request: the values of the options that LinkerOptions declares.
    /// </summary>
    public class LinkRequest : LinkerOptions
    {
    }
}
