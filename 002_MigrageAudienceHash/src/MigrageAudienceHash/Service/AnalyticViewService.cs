/*
 * Reads one page of audience rows for a calendar day by calling a PostgreSQL function on the
 * TimeScale connection from Program.config. Each row is mapped into an AnalyticView by column
 * position.
 */
using MigrageAudienceHash.DB.postgres;
using Npgsql;
using NpgsqlTypes;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace MigrageAudienceHash.Service
{
    public class AnalyticViewService
    {
        public async Task<List<AnalyticView>> GetData(DateTime date, int pageIndex = 0, int pageSize = 100)
        {
            using var db = new NpgsqlConnection(Program.config.TimeScaleDbConnectionString);
            // Drops the time of day, so 08:36 on any day gives a start at that midnight and an end
            // at the next midnight.
            var start = new DateTime(date.Year, date.Month, date.Day);
            var end = start.AddDays(1);
            using var cmd = db.CreateCommand();
            cmd.CommandText =
            "SELECT * FROM public.get_audience_by_timebucket_limitOffset(@start, @end, @pageIndex, @pageSize);";
            // Sent as formatted text of type Unknown, which leaves PostgreSQL to convert it to the
            // function's parameter type.
            cmd.Parameters.Add(new NpgsqlParameter("start", NpgsqlDbType.Unknown) { Value = start.ToString("yyyy-MM-dd HH:mm:ss.fff") });
            cmd.Parameters.Add(new NpgsqlParameter("end", NpgsqlDbType.Unknown) { Value = end.ToString("yyyy-MM-dd HH:mm:ss.fff") });
            cmd.Parameters.AddWithValue("pageIndex", pageIndex);
            cmd.Parameters.AddWithValue("pageSize", pageSize);
            cmd.CommandType = CommandType.Text;
            // cmd.Connection is db, so this opens the same connection that the using disposes at
            // return.
            await cmd.Connection.OpenAsync();
            var queryResult = cmd.ExecuteReader();
            List<AnalyticView> commandData = new();
            // The first two columns must parse as long; a null or non-numeric value throws and
            // ends the page. A null audience list stays null.
            while (queryResult.Read())
            {
                // Columns are read by position; a null pageCode becomes an empty string through
                // DBNull.ToString.
                commandData.Add(new AnalyticView()
                {
                    placeId = long.Parse(queryResult[0].ToString()),
                    campaignId = long.Parse(queryResult[1].ToString()),
                    pageCode = queryResult[2].ToString(),
                    audiencies = queryResult[3] as string
                });
            }
            await queryResult.CloseAsync();
            return commandData;
        }
    }
}
