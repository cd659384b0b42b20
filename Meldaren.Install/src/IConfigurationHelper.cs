namespace Meldaren.Install
{
    /// <summary>
    /// 定义通用方式的升级航标
    /// </summary>
    public interface IConfigurationHelper
    {
        /// <summary>
        /// Import configuration file.
        /// </summary>
        /// <returns></returns>
        bool ImportConfiguration();

        /// <summary>
        /// Overwrites the default data script.
        /// This method explicitly overwrites the data script in the
        /// version after the highest version field.
        /// This is important for when we create a new
        /// version and the highest version number scripts does 
        /// not exist anymore. We want the new data script
        /// to be executed on the new version
        /// </summary>
        bool OverwriteDefaultDataScript();

        /// <summary>
        /// Import config from XML.
        /// </summary>
        /// <returns></returns>
        bool ImportCongfigurationFromXML();

        /// <summary>
        /// Import config from database.
        /// </summary>
        /// <returns></returns>
        bool ImportCongfigurationFromDatabase();

        /// <summary>
        /// Import config from sql script
        /// </summary>
        /// <returns></returns>
        bool ImportCongfigurationFromSqlScript();
    }
}
