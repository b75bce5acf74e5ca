/*
 * Adds nothing to Neuron; the constructor only hands its arguments to the base.
 */
using DeepThought;

public class TimelineCarousel : Neuron
{
	public TimelineCarousel(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
	}
}
