/*
 * Loads a configuration JSON file and keeps its parameters and classifications in static lists
 * that other code, such as CreateJsonParameter, reads afterwards.
 */
using PropertiesTool.Mappers;
using PropertiesTool.Schemes;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace PropertiesTool.Core
{
    /// <summary>
    /// Обработчик конфигурационных файлов
    /// </summary>
    public static class JsonHandler
    {
        /// <summary>
        /// Сериализация json файла
        /// </summary>
        public static ConfigurationSchemaMap GetConfigurationSchema(string configurationPath)
        {
            var fileText = File.ReadAllText(configurationPath);

            var configuration = JsonSerializer.Deserialize<ConfigurationSchemaMap>(fileText);

            // Each successful load replaces both lists, so they reflect the last file read.
            Parameters = configuration.Properties;
            Classifications = configuration.Classifications;

            return configuration;
        }

        public static List<ParametersSchema> Parameters { get; set; } = new();
        public static List<ClassificationSchema> Classifications { get; set; } = new();
    }
}
