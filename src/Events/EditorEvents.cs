/*
 * Event payloads for the editor's event bus: a selection flag for selection changes, and the
 * component name carried by fold and unfold events, which is also the Preferences key prefix.
 */
namespace Events
{
	using ni.events;

	public class SelectionChangedEvent : AbstractEvent
	{
		public bool IsSelected;

		public SelectionChangedEvent(bool i_selected)
		{
			IsSelected = i_selected;
		}
	}

	public class FoldedEvent : AbstractEvent
	{
		public string ComponentName;

		public FoldedEvent(string i_type)
		{
			ComponentName = i_type;
		}
	}

    public class UnfoldedEvent : AbstractEvent
    {
        public string ComponentName;

        public UnfoldedEvent(string i_type)
        {
            ComponentName = i_type;
        }
    }

}
