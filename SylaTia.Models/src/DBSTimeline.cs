/*
 * Collection of TimelineItem objects that raises CollectionChanged whenever its contents change.
 */
using System.Collections.ObjectModel;

namespace SylaTia.Models
{
    public class DBSTimeline : ObservableCollection<TimelineItem>
    {
    }

}
