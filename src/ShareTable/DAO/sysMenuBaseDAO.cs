using System;
using System.Configuration;
using MySqlConnector;

namespace ShareTable.DAO
{
    /// <summary>
    /// Reads the menus' rights and modes; holds its connection until disposed.
    /// </summary>
    public class sysMenuBaseDAO : IDisposable
    {
        private readonly MySqlConnection conn = new MySqlConnection(ConfigurationManager.ConnectionStrings["DB"].ConnectionString);

        public sysMenuBaseDAO()
        {
            conn.Open();
        }

        /// <summary>
        /// The user's permission mode for the menu, "" when the user has none.
        /// </summary>
        public string checkMenu(string menuID, short userNo)
        {
            return GetValue("SELECT mode FROM sysMenuRight WHERE menuID = @p0 AND userNo = @p1", menuID, userNo);
        }

        /// <summary>
        /// The value of the menu's named mode, "" when the menu has none.
        /// </summary>
        public string getMenuMode(string menuID, string name)
        {
            return GetValue("SELECT modeValue FROM sysMenuMode WHERE menuID = @p0 AND modeName = @p1", menuID, name);
        }

        private string GetValue(string sql, params object[] values)
        {
            using (MySqlCommand cmd = new MySqlCommand(sql, conn))
            {
                for (int i = 0; i < values.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, values[i]);
                return Convert.ToString(cmd.ExecuteScalar());
            }
        }

        public void Dispose()
        {
            conn.Dispose();
        }
    }
}
