/*
 * Describes one named parameter with its text, value range and a type chosen by name through
 * SetParameterType.
 */
namespace Quadconverter.Datatypes
{
	public class Parameter
	{
		ParameterType type;

		public Parameter()
		{
			type = ParameterType.Text;
		}

		public string ID { get; internal set; }

		public string Text { get; internal set; }

		public ParameterType Type { get { return type; } }

		public double MinValue { get; internal set; }

		public double MaxValue { get; internal set; }

		public enum ParameterType
		{
			Text = 0,
			Integer = 1,
			Float = 2,
			Icon = 3,
			Bool = 4
		}

		/// <summary>
		/// Matches the name in any case; "boolean", not "bool", selects Bool, an unknown name
		/// leaves the current type (Text by default), and a null value throws on ToLower.
		/// </summary>
		public void SetParameterType(string value)
		{
			switch (value.ToLower())
			{
				case "text":
					type = ParameterType.Text;
					break;
				case "integer":
					type = ParameterType.Integer;
					break;
				case "float":
					type = ParameterType.Float;
					break;
				case "icon":
					type = ParameterType.Icon;
					break;
				case "boolean":
					type = ParameterType.Bool;
					break;
			}
		}

        public override string ToString()
        {
			return Text + " [" + ID + "]";
        }
    }
}
