/*
 * Attribute allowed on fields only, carrying one text fixed in the constructor; AddonType members
 * use it to name the word of their deletion message.
 */
namespace de.welvavia.config_lib.Core.Attribute
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class Localization : System.Attribute
    {
        public Localization(string text)
        {
            this.Text = text;
        }

        public string Text { get; private set; }

        /// <summary>
        /// AsString&lt;Localization&gt;() gives this text.
        /// </summary>
        public override string ToString()
        {
            return this.Text;
        }
    }
}
