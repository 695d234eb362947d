
namespace NortaTec.Strings
{
    /// <summary>
    /// Provides access to string resources.
    /// </summary>
    public class LocalizedStrings
    {
        public LocalizedStrings()
        {

        }


        /// <summary>
        /// One shared resource instance backs every LocalizedStrings object, so constructing
        /// several costs nothing extra.
        /// </summary>
        private static Strings localizedResources = new Strings();

        public Strings LocalizedResources { get { return localizedResources; } }
    }
}
