namespace Meldaren.Install
{
    /// <summary>
    /// 安装返回代码
    /// </summary>
    public enum InstallationReturnCode
    {
        /// <summary>
        /// Not set (used db for metadata)
        /// </summary>
        NotSet = -1,
        /// <summary>
        /// 操作成功的返回码,对应成功安装
        /// </summary>
        Success = 0,
        /// <summary>
        /// Already installed.
        /// 对应安装数据库中已经存在独立脚本的功能信息
        /// </summary>
        AlreadyInstalled = 1,

        /// <summary>
        /// Failure
        /// 安装失败
        /// </summary>
        Failure = 2,

        /// <summary>
        /// DB Connection failed.
        /// 数据库连接失败
        /// </summary>
        DBConnectionFailure = 3,

        /// <summary>
        /// 更新记录文件失败
        /// </summary>
        ErrorUpdatingVersionNumber = 4,

        /// <summary>
        /// The folder does not exist.
        /// 文件夹不存在
        /// </summary>
        FolderDoesNotExist = 5,

        /// <summary>
        /// The file list is empty.
        /// 文件列表内为空
        /// </summary>
        FileListEmpty = 6,

        /// <summary>
        /// The security service refused the user name and password.
        /// </summary>
        AuthenticationFailure = 7
    }

    /// <summary>
    /// config import type to sqlServer
    /// for CPDT Admintools
    /// </summary>
    public enum ConfigImportType
    {
        /// <summary>
        /// use default setting
        /// </summary>
        DefaultSetting = 0,
        /// <summary>
        /// the first  import function
        /// import config from database, before the configManger from
        /// </summary>
        ImportFromDatabase,
        /// <summary>
        /// the second  import function
        /// import config from xml file
        /// </summary>
        ImportFromXML,

        /// <summary>
        /// the third  import function
        /// import config to db to amend db
        /// </summary>
        AmendExisting,

        /// <summary>
        /// The names the custom action helpers use: copy the settings of an existing application in
        /// the database, and run the SQL scripts.
        /// </summary>
        Database = ImportFromDatabase,
        Scripts = DefaultSetting,
    }
}
