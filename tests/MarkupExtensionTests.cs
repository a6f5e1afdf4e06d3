/*
 * Checks that ProvideValue(null) on each markup extension base class, for collections, DataTables
 * and single objects, returns what the subclass's parameterless ProvideValue builds.
 */
using System.Collections.Generic;
using System.Data;
using Xunit;

namespace Common.Tests
{
	public class MarkupExtensionTests
	{
		private class Names : CollectionMarkupExtension<string>
		{
			public override IList<string> ProvideValue() => new List<string> { "a", "b" };
		}

		private class Table : DataTableMarkupExtension
		{
			public override DataTable ProvideValue() => new DataTable("t");
		}

		private class Number : ObjectMarkupExtension<int>
		{
			public override int ProvideValue() => 7;
		}

		[Fact]
		public void ProvideValueReturnsWhatTheSubclassProvides()
		{
			Assert.Equal(new[] { "a", "b" }, (IList<string>)new Names().ProvideValue(null));
			Assert.Equal("t", ((DataTable)new Table().ProvideValue(null)).TableName);
			Assert.Equal(7, new Number().ProvideValue(null));
		}
	}
}
