/*
 * Builds one Serilog logger per manager from settings read from configuration, a thread-id
 * enricher and a rolling text file under RennoTraLog beside the application. CreateLogger wraps
 * that same logger in a new AddInLogger on each call.
 */
using Microsoft.Extensions.Configuration;

using Serilog;

using System;
using System.IO;

namespace RennoTra.Log
{
    public class LogManager
    {
        public const string FilenamePrefix = "RennoTra";
        private readonly global::Serilog.Core.Logger _logger;
        private readonly IConfiguration _configuration;

        public System.IO.DirectoryInfo LogDirectory { get; }

        public IAddInLogger CreateLogger()
        {
            return new AddInLogger(_logger);
        }

        public LogManager(IConfiguration configuration)
        {
            _configuration = configuration;
            // Logs go to a RennoTraLog folder next to the application base directory.
            LogDirectory = new System.IO.DirectoryInfo(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"{FilenamePrefix}Log"));
            // LogDirectory must be set before this call, since CreateLoggerConfiguration creates
            // the directory and builds the file path from it.
            _logger = CreateLoggerConfiguration(FilenamePrefix).CreateLogger();
        }

        private LoggerConfiguration CreateLoggerConfiguration(string name)
        {
            // Create does nothing when the folder already exists.
            LogDirectory.Create();
            var filename = Path.Combine(LogDirectory.FullName, name + ".txt");
            // Files roll daily and at 10,485,760 bytes, with Serilog adding the day and, after a
            // size roll, a sequence number to the name; only the 31 newest files are kept.
            return new LoggerConfiguration()
                .ReadFrom.Configuration(_configuration)
                .Enrich.With(new ThreadIdEnricher())
                .WriteTo.File(filename,
                    outputTemplate: "{Timestamp:HH:mm:ss.fff} [{Level:u3}] ({ThreadId}) {Message}{NewLine}{Exception}",
                    fileSizeLimitBytes: 10 * 1024 * 1024,
                    rollingInterval: RollingInterval.Day,
                    rollOnFileSizeLimit: true,
                    retainedFileCountLimit: 31);
        }
    }
}
