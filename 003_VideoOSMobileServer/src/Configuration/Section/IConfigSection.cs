/*
 * Describes a named configuration section that loads from and writes to a name-value collection,
 * each call returning a bool.
 */
using System.Collections.Specialized;

namespace VideoOS.Mobile.Server.Configuration.Section
{
    public interface IConfigSection
    {
        bool InitFromCollection(NameValueCollection section);

        bool ConvToCollection(NameValueCollection serverSection);

        string SectionName { get; }

    }
}
