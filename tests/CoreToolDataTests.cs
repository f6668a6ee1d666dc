/*
 * Checks the CoreTool data helpers: the Success and Fail factories of QueryResult, TableBuilder's
 * mapping from a DataTable to objects, and ExtendedTableBuilder's column building and row
 * formatting. The Record model is shared by the mapping and formatting tests. Its Secret property
 * has a hidden TableColumn attribute, so both tests can confirm that hidden members are left out.
 */
using System;
using System.Collections.Generic;
using System.Data;
using AntdUI;
using CoreTool;
using Xunit;

namespace Tests
{
    public class CoreToolDataTests
    {
        public class Record
        {
            public int Id { get; set; }
            public int? Count { get; set; }
            public DateTime When { get; set; }
            public double Rate { get; set; }
            /// <summary>
            /// The "unset" default shows that a DBNull cell leaves the property alone rather than
            /// writing null into it.
            /// </summary>
            public string Name { get; set; } = "unset";
            [TableColumn(Visible = false)]
            public int Secret { get; set; }
        }

        [Fact]
        public void QueryResult_success_carries_data_and_fail_carries_message()
        {
            var ok = QueryResult<int>.Success(7);
            var fail = QueryResult<int>.Fail("no rows");
            Assert.True(ok.IsSuccess);
            Assert.Equal(7, ok.Data);
            Assert.False(fail.IsSuccess);
            Assert.Equal("no rows", fail.Message);
        }

        [Fact]
        public void ConvertDataTableToList_maps_columns_by_name_with_nullable_and_DBNull()
        {
            var dt = new DataTable();
            // Id is a long column while Record.Id is an int, so the mapping also has to convert
            // between numeric types.
            dt.Columns.Add("Id", typeof(long));
            dt.Columns.Add("Count", typeof(int));
            dt.Columns.Add("Name", typeof(string));
            dt.Rows.Add(1L, 5, "a");
            dt.Rows.Add(2L, DBNull.Value, DBNull.Value);

            var list = TableBuilder.ConvertDataTableToList<Record>(dt);

            Assert.Equal(2, list.Count);
            Assert.Equal(1, list[0].Id);
            Assert.Equal(5, list[0].Count);
            Assert.Equal("a", list[0].Name);
            Assert.Null(list[1].Count);
            Assert.Equal("unset", list[1].Name);
            // A null table gives an empty list, not an exception.
            Assert.Empty(TableBuilder.ConvertDataTableToList<Record>(null));
        }

        [Fact]
        public void ExtendedTableBuilder_formats_rows_with_default_formats_and_FormatFunc()
        {
            var columns = ExtendedTableBuilder.CreateColumnsFromType<Record>();
            var when = (ExtendedColumn)columns.Find(c => c.Key == "When");
            var name = (ExtendedColumn)columns.Find(c => c.Key == "Name");
            Assert.Equal("yyyy-MM-dd HH:mm:ss", when.Format);
            Assert.Null(columns.Find(c => c.Key == "Secret"));
            // FormatFunc is set on the column instance found in the list, so the same columns
            // object passed to ConvertToTableData carries it.
            name.FormatFunc = v => "<" + v + ">";

            var rows = ExtendedTableBuilder.ConvertToTableData(new List<Record>
            {
                new Record { Id = 3, When = new DateTime(2024, 3, 5, 7, 8, 9), Rate = 2.5, Name = null },
                new Record { Name = "x" }
            }, columns);

            Assert.Equal("2024-03-05 07:08:09", rows[0]["When"]);
            // Comparing with 2.5.ToString("F2") keeps the check independent of the current
            // culture's decimal separator. Rate gets its F2 format by default, since none is set
            // here.
            Assert.Equal(2.5.ToString("F2"), rows[0]["Rate"]);
            Assert.Equal("3", rows[0]["Id"]);
            // A null Name comes out as DBNull.Value without going through FormatFunc, which would
            // otherwise have given "<>". Row 1 shows FormatFunc is applied to a real value.
            Assert.Equal(DBNull.Value, rows[0]["Name"]);
            Assert.False(rows[0].ContainsKey("Secret"));
            Assert.Equal("<x>", rows[1]["Name"]);
        }
    }
}
