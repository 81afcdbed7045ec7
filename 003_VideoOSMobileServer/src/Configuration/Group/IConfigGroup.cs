/*
 * Defines a named group that holds a list of configuration sections.
 */
using System.Collections.Generic;
using VideoOS.Mobile.Server.Configuration.Section;


namespace VideoOS.Mobile.Server.Configuration.Group
{
    public interface IConfigGroup
    {
        List<IConfigSection> Items { get; }

        string GroupName { get; }
    }
}
