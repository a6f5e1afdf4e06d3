/*
 * Checks that ApplicationRuntime's properties and its Environment dictionary read and write the
 * same entries, and that a non-string entry reads through a property as null.
 */
using Xunit;

namespace Common.Tests
{
	public class ApplicationRuntimeTests
	{
		[Fact]
		public void PropertiesAndEnvironmentShareOneDictionary()
		{
			ApplicationRuntime.Environment["Token"] = "t-1";
			ApplicationRuntime.Account = "alice";

			Assert.Equal("t-1", ApplicationRuntime.Token);
			Assert.Equal("alice", ApplicationRuntime.Environment["Account"]);
		}

		[Fact]
		public void ANonStringValueReadsAsNull()
		{
			ApplicationRuntime.Environment["Permission"] = 42;

			Assert.Null(ApplicationRuntime.Permission);
		}
	}
}
