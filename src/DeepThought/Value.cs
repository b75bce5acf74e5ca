/*
 * Holds one setting of a Neuron, either as text or as a reference to another Neuron whose path
 * stands in for the text. Every write goes through set, which first tells the owner what kind of
 * value changed and then sends each observer a "valueChanged" message naming the owner.
 */
using System.Collections.Generic;
using System.Globalization;

namespace DeepThought
{
	public class Value
	{
		Neuron _owner;
		string _text;
		Neuron _reference;
		List<Neuron> _observers;

		internal Value(Neuron owner, string text)
		{
			_owner = owner;
			_text = text;
		}

		public string getText()
		{
			return _reference != null ? _reference.getPath() : _text;
		}

		public void setText(string text)
		{
			set(text, null, "Text");
		}

		public float getNumber()
		{
			return (float)parse();
		}

		public bool getBoolean()
		{
			bool result;
			// Only text that bool.TryParse reads as true gives true; any other text, including
			// unparsable text, gives false.
			return bool.TryParse(_text, out result) && result;
		}

		public Neuron getNeuron()
		{
			return _reference ?? _owner.resolveReference(_text);
		}

		public void addObserver(Neuron observer)
		{
			if (_observers == null)
				_observers = new List<Neuron>();
			_observers.Add(observer);
		}

		public void copy(Value from)
		{
			bool flag;
			set(from._text, from._reference, bool.TryParse(from._text, out flag) ? "Boolean" : "Text");
		}

		public int Int
		{
			get { return (int)parse(); }
			set { set(value.ToString(CultureInfo.InvariantCulture), null, "Number"); }
		}

		public bool Bool
		{
			get { return getBoolean(); }
			set { set(value ? "true" : "false", null, "Boolean"); }
		}

		public string String
		{
			get { return getText(); }
		}

		double parse()
		{
			double result;
			// Parsing uses the invariant culture, so "1.5" reads as 1.5 on every machine, and text
			// that does not parse reads as 0; Int casts the result, so 2.9 gives 2.
			return double.TryParse(_text, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0.0;
		}

		internal void set(string text, Neuron reference, string kind)
		{
			_text = text;
			_reference = reference;
			_owner.changed(kind);
			if (_observers == null)
				return;

			Neuron message = Extensions.CreateMessage("valueChanged");
			message.setValue("reference", _owner);
			// The loop runs over a copy, so an observer may call addObserver while it handles the
			// message without breaking the iteration.
			foreach (Neuron observer in _observers.ToArray())
				observer.message(message);
		}
	}
}
