/*
 * Maps type keys to Neuron subclasses and builds nodes from them: create looks up parameters.type,
 * asks the optional applicationFactory first, then falls back to the subclass's (Neuron,
 * CreationParameters) constructor; in cheap mode or for an unknown key it builds a plain Neuron.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace DeepThought
{
	public static class NeuronFactoryStore
	{
		public delegate Neuron ApplicationFactory(Type t, Neuron parent, CreationParameters parameters);

		public static ApplicationFactory applicationFactory;

		static Dictionary<string, Type> _types = new Dictionary<string, Type>();
		static Type[] _constructorArguments = { typeof(Neuron), typeof(CreationParameters) };

		public static void add<T>(string key) where T : Neuron
		{
			// A later add with the same key replaces the type registered before.
			_types[key] = typeof(T);
		}

		internal static Neuron create(Neuron parent, CreationParameters parameters)
		{
			Type type;
			if (Neuron.cheapMode || !_types.TryGetValue(parameters.type, out type))
				return new Neuron(parent, parameters);

			Neuron created = applicationFactory == null ? null : applicationFactory(type, parent, parameters);
			if (created == null)
			{
				ConstructorInfo constructor = type.GetConstructor(_constructorArguments);
				// DoNotWrapExceptions lets a constructor's exception reach the caller as itself,
				// not wrapped in a TargetInvocationException.
				created = (Neuron)constructor.Invoke(BindingFlags.DoNotWrapExceptions, null, new object[] { parent, parameters }, null);
			}
			return created;
		}
	}
}
