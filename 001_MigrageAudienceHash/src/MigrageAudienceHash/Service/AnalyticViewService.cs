using MigrageAudienceHash.DB.postgres;
using Npgsql;
using NpgsqlTypes;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MigrageAudienceHash.Service
{
    public class AnalyticViewService
    {
        /// <summary>
        /// Rows read by the last GetData call, counting those that failed to convert.
        /// </summary>
        public int RowCount { get; private set; }

        /// <summary>
        /// lay audiencies tu timescale
        /// </summary>
        /// <returns></returns>
        public async Task<List<AnalyticView>> GetData(DateTime date, int pageIndex = 0, int pageSize = 100)
        {
            List<AnalyticView> datas = new List<AnalyticView>();
            RowCount = 0;

            NpgsqlConnection npgsqlConnection = new NpgsqlConnection(Program.config.TimeScaleDbConnectionString);
            npgsqlConnection.Open();

            // The schema value is spliced into the SQL text, while times and paging go in as
            // parameters.
            string stringCommand = $"SELECT * FROM {Program.config.TimeScaleDbSchema} " +
                "where \"time\" <= @toTime " +
                "and \"time\" >= @fromTime " +
                "order by \"time\", place_id, campaign_id, page_code, audiencies " +
                "limit @pageSize offset @offset";
            NpgsqlCommand command = new NpgsqlCommand(stringCommand, npgsqlConnection);
            // Upper bound is midnight of the day after date, so all of date's day is included.
            command.Parameters.AddWithValue("toTime", NpgsqlDbType.Timestamp,
                DateTime.SpecifyKind(date.AddDays(1).Date, DateTimeKind.Unspecified));
            // Lower bound is midnight FromTimeline days earlier; with date on the 31st and 30
            // days, the window starts on the 1st.
            command.Parameters.AddWithValue("fromTime", NpgsqlDbType.Timestamp,
                DateTime.SpecifyKind(date.AddDays(-int.Parse(Program.config.FromTimeline ?? "30")).Date, DateTimeKind.Unspecified));
            command.Parameters.AddWithValue("pageSize", pageSize);
            // Offset grows with the page index; page 2 of size 1000 skips 2000 rows.
            command.Parameters.AddWithValue("offset", pageIndex * pageSize);

            NpgsqlDataReader dataReader = await command.ExecuteReaderAsync();
            while (await dataReader.ReadAsync())
            {
                RowCount++;
                // A null string column is read as null. A row whose columns fail to convert, for
                // example a null id, is logged and left out of the page without stopping the read.
                try
                {
                    datas.Add(new AnalyticView()
                    {
                        placeId = Convert.ToInt64(dataReader["place_id"]),
                        campaignId = Convert.ToInt64(dataReader["campaign_id"]),
                        pageCode = dataReader["page_code"] as string,
                        audiencies = dataReader["audiencies"] as string
                    });
                }
                catch(Exception ex)
                {
                    Console.WriteLine($"Page {pageIndex}: a row was skipped: {ex.Message}");
                }
            }

            // The connection is opened and closed on every page call.
            command.Connection.Close();

            return datas;
        }
    }
}
