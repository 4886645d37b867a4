/*
 * Field-only attribute holding one label text, which ToString returns, so AsString yields the
 * label.
 */
namespace de.welvavia.config_lib.Core.Attribute
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class LabelAttribute : System.Attribute
    {
        public LabelAttribute(string text)
        {
            this.Text = text;
        }

        public string Text { get; private set; }

        public override string ToString()
        {
            return this.Text;
        }
    }
}
