namespace Curtain.DataAccess.Interface
{
    /* SQLite.cs 引用此命名空间；接口 IDataAccess、IDataAccessBase 在 Curtain.DataAccess 中 */
}
