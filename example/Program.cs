/*
 * Reads the data server's URL, key and secret from the command line. Prints department 10's
 * employees as a tab-separated table under a header of column names, then every employee's id,
 * name and salary, highest salary first.
 */
using Common;
using System;
using System.Data;
using System.Linq;

namespace Example
{
	public class Employee
	{
		public int Id { get; set; }

		public String EmpName { get; set; }

		public decimal Salary { get; set; }
	}

	public class Program
	{
		public static void Main(String[] args)
		{
			if (args.Length < 3)
			{
				Console.WriteLine("Usage: Example.exe URL KEY SECRET");
				return;
			}
			var request = new DataRequest { URL = args[0], Key = args[1], Secret = args[2] };

			var table = request.Query("SELECT id, emp_name, dept_no, salary, hired_at FROM employee WHERE dept_no = ? ORDER BY id", new Object[] { 10 }, true);
			Console.WriteLine(String.Join("\t", table.Columns.Cast<DataColumn>().Select(column => column.ColumnName)));
			foreach (DataRow row in table.Rows)
			{
				Console.WriteLine(String.Join("\t", row.ItemArray));
			}

			// Only the three selected columns fill Employee; emp_name reaches EmpName by the
			// snake-case matching that the tests rely on.
			foreach (var employee in request.QueryList<Employee>("SELECT id, emp_name, salary FROM employee ORDER BY salary DESC"))
			{
				Console.WriteLine($"{employee.Id} {employee.EmpName} {employee.Salary}");
			}
		}
	}
}
