using System;
using System.Collections;
using System.Linq;
using System.Data.SqlClient;
using System.Data;

namespace MelsaRia.Tools
{
    public static class axDbHelper
    {
        /// <summary>
        /// Not read anywhere in this class.
        /// </summary>
        private const int BUFFER_SIZE = 1048576;

        //	Return a reader for passed in SQL
        public static SqlDataReader GetReader(string strConn, string strSQL, CommandType eType, ArrayList arParams)
        {
            SqlConnection objConn = new SqlConnection(strConn);
            SqlCommand objCmd = new SqlCommand(strSQL, objConn);
            SqlDataReader objReader = null;
            string strError = "";

            try
            {
                objCmd.CommandType = eType;

                if (arParams != null)
                {
                    foreach (SqlParameter myParam in arParams)
                    {
                        objCmd.Parameters.Add(myParam);
                    }
                }

                objConn.Open();
                // CloseConnection hands the connection to the reader: the caller must close or
                // dispose the reader to release it.
                objReader = objCmd.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (Exception ex)
            {
                // The original exception is flattened to its message and rethrown as a plain
                // Exception after the finally block, so stack trace and SQL error details are
                // lost.
                strError = "Exception in MelsaRia.Internal.Utils.GetDataReader.  "
                            + "DETAILS: " + ex.Message;
                // No reader took the connection, so it is released here.
                objConn.Dispose();
            }
            finally
            {
                // Disposing the command does not close the reader or connection it started.
                objCmd.Dispose();
            }
            if (strError != string.Empty)
                throw new Exception(strError);
            return objReader;
        }

        /// <summary>
        /// Creates and executes a stored procedure that has one output parameter.
        /// Returns the value returned by the stored procedure.
        /// </summary>
        /// <param name="strConn"></param>
        /// <param name="strSPName"></param>
        /// <param name="colParams"></param>
        /// <param name="strOutputParamName"></param>
        /// <returns></returns>
        public static int ExecuteStoredProc(string strConn, string strSPName, ArrayList colParams, string strOutputParamName)
        {
            int nReturnVal = -1;
            SqlConnection objConn = new SqlConnection(strConn);
            SqlCommand objCmd = new SqlCommand(strSPName, objConn);
            objCmd.CommandType = CommandType.StoredProcedure;
            objCmd.CommandText = strSPName;

            //create an output parameter using the passed in output parameter name
            SqlParameter objOutputParam = new SqlParameter(strOutputParamName, SqlDbType.Int);
            objOutputParam.Direction = ParameterDirection.Output;
            // The output parameter is appended to the caller's list, so reusing that list for a
            // second call adds a duplicate parameter name.
            colParams.Add(objOutputParam);

            foreach (SqlParameter myParam in colParams)
            {
                objCmd.Parameters.Add(myParam);
            }
            try
            {
                objConn.Open();
                objCmd.ExecuteNonQuery();

                //get the return value from the proc using the passed in output parameter name
                nReturnVal = (int)objCmd.Parameters[strOutputParamName].Value;
            }
            finally
            {
                // Disposed also when Open, Execute or the cast throws.
                objCmd.Dispose();
                objConn.Dispose();
            }
            return nReturnVal;
        }

        private static SqlDataReader GetSqlDataReader(string strProcName, string strParamName, int nID, string strDBConn)
        {
            //	Create parameters and add them to the array.
            ArrayList arParams = new ArrayList();
            // One integer parameter named by strParamName.
            arParams.Add(new SqlParameter(strParamName, nID));

            //	Call the build data reader method with the SQL string, command type, and params.
            SqlDataReader objRow = GetReader(strDBConn, strProcName, CommandType.StoredProcedure, arParams);
            // Clearing the list does not affect the command, whose parameters were already copied
            // in.
            arParams.Clear();
            return objRow;
        }
    }
}
