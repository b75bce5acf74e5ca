/*
 * Checks that Facades<T> keeps one instance for each type argument, and that registering again
 * replaces only that type's instance.
 */
using Xunit;

namespace Tests
{
	public class FacadesTests
	{
		class Service
		{
		}

		class OtherService
		{
		}

		[Fact]
		public void RegisterReplacesTheInstanceOfItsTypeOnly()
		{
			// Service is a private nested type, so no other test can have registered it before
			// this point.
			Assert.Null(Facades<Service>.Instance);
			Service first = new Service();
			Service second = new Service();
			OtherService other = new OtherService();

			Facades<Service>.Register(first);
			Facades<OtherService>.Register(other);
			Assert.Same(first, Facades<Service>.Instance);

			Facades<Service>.Register(second);
			Assert.Same(second, Facades<Service>.Instance);
			Assert.Same(other, Facades<OtherService>.Instance);
		}
	}
}
