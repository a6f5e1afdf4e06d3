/*
 * Runs DataRequest against the stub data server on a loopback port and checks each way of
 * querying: a DataTable, the first row as a dictionary, scalars and objects from QueryOne and
 * QueryList, and Post's raw or parsed answer. Through IClassFixture one server is started for the
 * test class and stopped on dispose, so every test reads the same database seeded from seed.sql in
 * the output folder. The expected rows and values come from that seed file. The key holds a space
 * and the secret a non-ASCII letter, so both must get through the header encoding and the stub's
 * URL-decoding.
 */
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Common.Tests
{
	/// <summary>
	/// Starts stubs/DataServer on a free 127.0.0.1 port with its seed file.
	/// </summary>
	public class DataServerFixture : IDisposable
	{
		private readonly Stubs.DataServer server;

		public String Url { get; }

		/// <summary>
		/// Binding port 0 lets the OS pick a free port; it is released at once, so the server can
		/// bind it, or, for PostToAClosedPortThrows, nothing listens there.
		/// </summary>
		public static int FreePort()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			var port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		public DataServerFixture()
		{
			var port = FreePort();
			// The key and secret must match those the tests put into DataRequest.
			server = new Stubs.DataServer(port, "app key", "sécret", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.sql"));
			server.Start();
			Url = $"http://127.0.0.1:{port}";
		}

		public void Dispose() => server.Stop();
	}

	/// <summary>
	/// DeptNo is short and ManagerId is nullable because the tests expect dept_no as a short and a
	/// NULL manager_id as null.
	/// </summary>
	public class Employee
	{
		public int Id { get; set; }

		public String EmpName { get; set; }

		public short DeptNo { get; set; }

		public decimal Salary { get; set; }

		public DateTime HiredAt { get; set; }

		public int? ManagerId { get; set; }

		public bool Active { get; set; }
	}

	public class DataRequestTests : IClassFixture<DataServerFixture>
	{
		private readonly DataRequest request;

		public DataRequestTests(DataServerFixture fixture)
		{
			// Same key and secret as the fixture's server; a different secret gets the error
			// checked below.
			request = new DataRequest { URL = fixture.Url, Key = "app key", Secret = "sécret" };
		}

		[Fact]
		public void QueryReturnsTheRowsThatItsArgumentsSelect()
		{
			var table = request.Query("SELECT id, emp_name FROM employee WHERE dept_no = ? AND emp_name <> ? ORDER BY id", new Object[] { 10, "Bob" });

			Assert.Equal(new[] { "id", "emp_name" }, new[] { table.Columns[0].ColumnName, table.Columns[1].ColumnName });
			Assert.Equal(2, table.Rows.Count);
			Assert.Equal("Alice", table.Rows[0]["emp_name"]);
			Assert.Equal("Carol", table.Rows[1]["emp_name"]);
		}

		[Fact]
		public void StrictQueryTypesEachColumnByItsJavaType()
		{
			// Passing true asks for typed columns; the tests expect each column's DataType to
			// follow the Java class named in the server's column metadata.
			var table = request.Query("SELECT id, emp_name, dept_no, badge_no, salary, hired_at, manager_id, active FROM employee WHERE id = ?", new Object[] { 1 }, true);
			var row = table.Rows[0];

			Assert.Equal(typeof(int), table.Columns["id"].DataType);
			Assert.Equal(typeof(string), table.Columns["active"].DataType);
			Assert.Equal((short)10, row["dept_no"]);
			// 9000000001 is above int's maximum of 2147483647, so badge_no has to come back as a
			// long.
			Assert.Equal(9000000001L, row["badge_no"]);
			Assert.Equal(5200.5m, row["salary"]);
			// The stub sends hired_at as epoch milliseconds, and the expected value is the wall
			// time stored in seed.sql, turned back into local time.
			Assert.Equal(new DateTime(2024, 1, 15, 9, 30, 0), row["hired_at"]);
			Assert.Equal(DBNull.Value, row["manager_id"]);
			Assert.Equal("Alice", row["emp_name"]);
		}

		[Fact]
		public void CallerColumnsComeAfterTheServerColumnsAndStayEmpty()
		{
			var table = request.Query("SELECT id, emp_name FROM employee WHERE id = 2", new DataColumn("note"), true);

			Assert.Equal("note", table.Columns[2].ColumnName);
			Assert.Equal(2, table.Rows[0][0]);
			Assert.Equal("Bob", table.Rows[0][1]);
			Assert.Equal(DBNull.Value, table.Rows[0]["note"]);
		}

		[Fact]
		public void QueryRaisesTheServerErrorAndABlankUrl()
		{
			var wrongSecret = new DataRequest { URL = request.URL, Key = request.Key, Secret = "other" };

			// The server's error message is raised as is, SQLite's own text comes through for bad
			// SQL, and a missing URL fails before any request is sent.
			Assert.Equal("Wrong key or secret", Assert.Throws<Exception>(() => wrongSecret.Query("SELECT 1")).Message);
			Assert.Contains("syntax error", Assert.Throws<Exception>(() => request.Query("SELEC 1")).Message);
			Assert.Equal("Server url can't be null", Assert.Throws<Exception>(() => new DataRequest().Query("SELECT 1")).Message);
		}

		[Fact]
		public void QueryDictionaryGivesTheFirstRowByColumnName()
		{
			var dictionary = request.QueryDictionary("SELECT emp_name, dept_no FROM employee ORDER BY id DESC");

			Assert.Equal("Carol", dictionary["emp_name"]);
			// Values come back as text, so dept_no is "10", not 10; ORDER BY id DESC makes the row
			// with id 3 the first one.
			Assert.Equal("10", dictionary["dept_no"]);
		}

		[Fact]
		public void QueryDictionaryWithoutARowOrUrl()
		{
			var sql = "SELECT emp_name FROM employee WHERE id = ?";

			// With no row, the answer is null unless the third argument is true, which gives each
			// column name with a null value; a missing URL gives null here instead of throwing as
			// Query does.
			Assert.Null(request.QueryDictionary(sql, new Object[] { 99 }));
			var keys = request.QueryDictionary(sql, new Object[] { 99 }, true);
			Assert.Single(keys);
			Assert.Null(keys["emp_name"]);
			Assert.Null(new DataRequest().QueryDictionary(sql, new Object[] { 1 }));
		}

		[Fact]
		public void QueryOneGivesAScalar()
		{
			Assert.Equal(3, request.QueryOne<int>("SELECT COUNT(*) FROM employee"));
			Assert.Equal("Bob", request.QueryOne<string>("SELECT emp_name FROM employee WHERE id = ?", new Object[] { 2 }));
			Assert.True(request.QueryOne<bool>("SELECT active FROM employee WHERE id = 1"));
			Assert.False(request.QueryOne<bool>("SELECT active FROM employee WHERE id = 2"));
			Assert.Null(request.QueryOne<int?>("SELECT manager_id FROM employee WHERE id = 1"));
			// Converter turns a NULL bound for a non-nullable value type into DBNull and
			// Convert<T> into default, so int gives 0 while int? above gives null.
			Assert.Equal(0, request.QueryOne<int>("SELECT manager_id FROM employee WHERE id = 1"));
			Assert.Equal(new DateTime(2023, 6, 1, 8, 0, 0), request.QueryOne<DateTime>("SELECT hired_at FROM employee WHERE id = 2"));
			Assert.Equal(4100.0, request.QueryOne<double>("SELECT salary FROM employee WHERE id = 2"));
		}

		[Fact]
		public void QueryOneFillsAnObjectFromSnakeCaseColumns()
		{
			var alice = request.QueryOne<Employee>("SELECT * FROM employee WHERE id = 1");
			var bob = request.QueryOne<Employee>("SELECT * FROM employee WHERE id = 2");

			Assert.Equal("Alice", alice.EmpName);
			Assert.Equal((short)10, alice.DeptNo);
			Assert.Equal(5200.5m, alice.Salary);
			Assert.Equal(new DateTime(2024, 1, 15, 9, 30, 0), alice.HiredAt);
			Assert.True(alice.Active);
			Assert.Null(alice.ManagerId);
			Assert.Equal(1, bob.ManagerId);
		}

		[Fact]
		public void ObjectMappingRaisesACellThatCantBeConverted()
		{
			// 'abc' can't become the int Id, and the error must name the column; a NULL dept_no
			// only leaves DeptNo at 0.
			var sql = "SELECT 'abc' AS id, NULL AS dept_no";

			Assert.Contains("id", Assert.Throws<Exception>(() => request.QueryOne<Employee>(sql)).Message);
			Assert.Contains("id", Assert.Throws<Exception>(() => request.QueryList<Employee>(sql)).Message);
			Assert.Equal(0, request.QueryOne<Employee>("SELECT NULL AS dept_no, 'X' AS emp_name").DeptNo);
		}

		[Fact]
		public void QueryOneWithoutARowGivesDefault()
		{
			Assert.Equal(0, request.QueryOne<int>("SELECT id FROM employee WHERE id = 99"));
			Assert.Null(request.QueryOne<Employee>("SELECT * FROM employee WHERE id = 99"));
		}

		[Fact]
		public void QueryListGivesScalars()
		{
			Assert.Equal(new[] { 9000000001L, 9000000003L }, request.QueryList<long>("SELECT badge_no FROM employee WHERE dept_no = ? ORDER BY id", new Object[] { 10 }));
			Assert.Equal(new[] { true, false, true }, request.QueryList<bool>("SELECT active FROM employee ORDER BY id"));
			Assert.Equal(new int?[] { null, 1 }, request.QueryList<int?>("SELECT manager_id FROM employee WHERE id < 3 ORDER BY id"));
			Assert.Equal(new[] { new DateTime(2023, 6, 1, 8, 0, 0) }, request.QueryList<DateTime>("SELECT hired_at FROM employee WHERE id = 2"));
			Assert.Equal(new[] { 4100.0 }, request.QueryList<double>("SELECT salary FROM employee WHERE id = 2"));
		}

		[Fact]
		public void QueryListFillsObjectsByColumnIdx()
		{
			// The columns are in reverse order of Employee's properties, so each value must be
			// matched through its column's entry, not by position.
			var list = request.QueryList<Employee>("SELECT active, manager_id, hired_at, salary, dept_no, emp_name, id FROM employee ORDER BY id");

			Assert.Equal(3, list.Count);
			Assert.Equal(3, list[2].Id);
			Assert.Equal("Carol", list[2].EmpName);
			Assert.Equal((short)10, list[2].DeptNo);
			Assert.Equal(6100.25m, list[2].Salary);
			Assert.Equal(new DateTime(2022, 3, 20, 10, 15, 0), list[2].HiredAt);
			Assert.Equal(1, list[2].ManagerId);
			Assert.Null(list[0].ManagerId);
			Assert.False(list[1].Active);
		}

		[Fact]
		public void PostGivesTheAnswerAsTextOrAsResult()
		{
			var json = "{\"sql\":\"SELECT emp_name FROM employee WHERE id = ?\",\"args\":[3]}";

			// Post returns the answer's JSON text; Post<T> parses it into a Result whose Data
			// holds the server's columnNames and data rows.
			Assert.Contains("\"Carol\"", request.Post("/data", json));
			var result = request.Post<JSONTable>("/data", json);
			Assert.Equal(Result<JSONTable>.SUCCESS, result.Status);
			Assert.Equal(new[] { "emp_name" }, result.Data.ColumnNames);
			Assert.Equal("Carol", result.Data.Data[0][0]);
		}

		[Fact]
		public void PostToAClosedPortThrows()
		{
			var url = $"http://127.0.0.1:{DataServerFixture.FreePort()}";

			// Since nothing listens on the released port, the refused connection surfaces as a
			// WebException.
			Assert.Throws<WebException>(() => new DataRequest { URL = url }.Post("/data", "{}"));
		}
	}
}
