using ni.ui;

namespace ComponentStack
{
    /// <summary>The animation editor's name field: the name the composite is saved under.</summary>
    public class NameBar
    {
        public TextField nameInput;

        public NameBar(TextField i_input)
        {
            nameInput = i_input;
        }
    }
}
