/*
 * Builds SqlParameter objects for SQL Server commands, one factory per SQL type, and reads
 * parameter values back afterwards. Each factory marks the parameter nullable and turns a null
 * input into DBNull.Value; where it takes a direction argument it applies it, and otherwise the
 * parameter keeps the default Input direction. The SmallInt, TinyInt, DateTime and SmallDateTime
 * factories validate first and rethrow any failure wrapped in an exception whose message names the
 * parameter and value. The ValueAs extension methods are the read side, used on output or
 * InputOutput parameters once the command has run, mapping DBNull to null or false.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace MelsaRia.Tools.Extensions;

public static class SqlParameterEx
{
    public static SqlParameter IDParamAsInt()
    {
        return new SqlParameter("@Id", SqlDbType.Int)
        {
            Direction = ParameterDirection.InputOutput,
            Value = DBNull.Value
        };
    }

    public static SqlParameter IDParamAsLong()
    {
        return new SqlParameter("@Id", SqlDbType.BigInt)
        {
            Direction = ParameterDirection.InputOutput,
            Value = DBNull.Value
        };
    }

    public static SqlParameter CreateAsBigInt(string param, long? value, ParameterDirection d = ParameterDirection.Input)
    {
        SqlParameter p = new SqlParameter(param, SqlDbType.BigInt);
        p.IsNullable = true;
        p.Direction = d;
        if (!value.HasValue)
        {
            p.Value = DBNull.Value;
        }
        else
        {
            p.Value = value;
        }

        return p;
    }
    
    public static SqlParameter CreateAsMoney(string param, decimal? value, ParameterDirection d = ParameterDirection.Input)
    {
        SqlParameter p = new SqlParameter(param, SqlDbType.Money);
        p.IsNullable = true;
        p.Direction = d;
        if (!value.HasValue)
        {
            p.Value = DBNull.Value;
        }
        else
        {
            p.Value = value;
        }

        return p;
    }

    public static SqlParameter CreateAsSmallInt(string param, int? value)
    {
        try
        {
            // A lifted comparison with null is false, so a null value passes and becomes DBNull
            // below; 40000 fails the check and surfaces as an exception with message "@x=40000."
            // and the range message as its InnerException.
            if (value > 32767 || value < -32768)
            {
                throw new Exception("SmallInt value is too big or too small");
            }
            SqlParameter p = new SqlParameter(param, SqlDbType.SmallInt);
            p.IsNullable = true;
            if (!value.HasValue)
            {
                p.Value = DBNull.Value;
            }
            else
            {
                p.Value = value;
            }
            return p;
        }
        catch (Exception ex)
        {
            // Every exception raised inside the try, including the range check, is wrapped here;
            // value ?? 0 keeps the message well formed when value is null.
            throw new Exception($"{param}={value ?? 0}.", ex);
        }
    }
    
    public static SqlParameter CreateAsBit(string param, bool? value, ParameterDirection d = ParameterDirection.Input)
    {
        SqlParameter p = new SqlParameter(param, SqlDbType.Bit);
        p.IsNullable = true;
        p.Direction = d;
        if (!value.HasValue)
        {
            p.Value = DBNull.Value;
        }
        else
        {
            // The bit is stored as the integer 1 or 0 rather than as a boxed bool.
            p.Value = value == true ? 1 : 0;
        }

        return p;
    }
    
    public static SqlParameter CreateAsTinyInt(string param, int? value, ParameterDirection d = ParameterDirection.Input)
    {
        try
        {
            // The accepted range is 0 to 255, so -1 or 256 throws and is rewrapped with the
            // parameter name, for example "@p=-1.".
            if (value > 255 || value < 0)
            {
                throw new Exception("TinyInt value must be 0 to 255");
            }
            SqlParameter p = new SqlParameter(param, SqlDbType.TinyInt);
            p.IsNullable = true;
            p.Direction = d;
            if (!value.HasValue)
            {
                p.Value = DBNull.Value;
            }
            else
            {
                p.Value = value;
            }
            return p;
        }
        catch (Exception ex)
        {
            throw new Exception($"{param}={value ?? 0}.", ex);
        }
    }

    public static SqlParameter CreateAsDateTime(string param, DateTime? value)
    {
        try
        {
            if (value.HasValue)
            {
                // Only the year is compared, so any date from 1 January 2000 onward passes, and a
                // null value skips the check entirely.
                if (value.Value.Year < 2000)
                {
                    throw new Exception("Date value is too early");
                }
            }
            
            SqlParameter p = new SqlParameter(param, SqlDbType.DateTime);
            p.IsNullable = true;
            if (!value.HasValue)
            {
                p.Value = DBNull.Value;
            }
            else
            {
                p.Value = value;
            }

            return p;
        }
        catch (Exception ex)
        {
            // GetValueOrDefault gives DateTime.MinValue for null, though a null value cannot fail
            // the check above.
            throw new Exception($"{param}={value.GetValueOrDefault()}.", ex);
        }
    }

    public static SqlParameter CreateAsInt(string param, int? value, ParameterDirection d = ParameterDirection.Input)
    {
        SqlParameter p = new SqlParameter(param, SqlDbType.Int);
        p.IsNullable = true;
        p.Direction = d;
        if (!value.HasValue)
        {
            p.Value = DBNull.Value;
        }
        else
        {
            p.Value = value;
        }

        return p;
    }
    
    public static SqlParameter CreateAsVarChar(string param, string value)
    {
        SqlParameter p = new SqlParameter(param, SqlDbType.VarChar);
        p.IsNullable = true;
        if (value == null)
        {
            p.Value = DBNull.Value;
        }
        else
        {
            p.Value = value;
        }

        return p;
    }
    
    public static SqlParameter CreateAsVarChar(string param, char? value)
    {
        // The size is fixed at 1, and the char is sent as a one-character string.
        SqlParameter p = new SqlParameter(param, SqlDbType.VarChar, 1);
        p.IsNullable = true;
        if (!value.HasValue)
        {
            p.Value = DBNull.Value;
        }
        else
        {
            p.Value = value.ToString();
        }

        return p;
    }

    public static SqlParameter CreateAsVarChar(string param, string value, int maxlen, ParameterDirection d = ParameterDirection.Input)
    {
        SqlParameter p = new SqlParameter(param, SqlDbType.VarChar, maxlen);
        p.IsNullable = true;
        p.Direction = d;
        if (value == null)
        {
            p.Value = DBNull.Value;
        }
        else
        {
            // Only this overload passes the text through Strip and then Left(maxlen), using the
            // same maxlen that was given as the parameter size.
            p.Value = value.Strip().Left(maxlen);
        }

        return p;
    }

    public static SqlParameter CreateAsChar(string param, char? value, int len, ParameterDirection d = ParameterDirection.Input)
    {
        SqlParameter p = new SqlParameter(param, SqlDbType.Char, len);
        p.IsNullable = true;
        p.Direction = d;
        if (!value.HasValue)
        {
            p.Value = DBNull.Value;
        }
        else
        {
            // Unlike the VarChar char overload, the value is stored as a boxed char and not
            // converted to a string; len sets the declared size.
            p.Value = value;
        }
        return p;
    }

    public static SqlParameter CreateAsXml(string param, string value, ParameterDirection d = ParameterDirection.Input)
    {
        SqlParameter p = new SqlParameter(param, SqlDbType.Xml);
        p.IsNullable = true;
        p.Direction = d;
        if (value == null)
        {
            p.Value = DBNull.Value;
        }
        else
        {
            p.Value = value;
        }
        return p;
    }

    public static SqlParameter CreateAsSmallDateTime(string param, DateTime? value, ParameterDirection d = ParameterDirection.Input)
    {
        try
        {
            if (value.HasValue)
            {
                // Applies the same year-2000 rule as CreateAsDateTime, and also wraps any failure
                // together with the parameter name and value.
                if (value.Value.Year < 2000)
                {
                    throw new Exception("Date value is too early");
                }
            }
            
            SqlParameter p = new SqlParameter(param, SqlDbType.SmallDateTime);
            p.IsNullable = true;
            p.Direction = d;
            if (!value.HasValue)
            {
                p.Value = DBNull.Value;
            }
            else
            {
                p.Value = value;
            }
            return p;
        }
        catch (Exception ex)
        {
            throw new Exception($"{param}={value.GetValueOrDefault()}.", ex);
        }
    }
    
    public static string ValueAsString(this SqlParameter p)
    {
        string? value = null;
        // DBNull gives null; any value that is not a string makes the cast throw
        // InvalidCastException.
        if (p.Value != DBNull.Value)
        {
            value = (string?)p.Value;
        }

        return value;
    }
    
    public static int? ValueAsInt(this SqlParameter p)
    {
        int? value = null;
        if (p.Value != DBNull.Value)
        {
            // Unboxing to int? succeeds only for a boxed int or a null reference, so a BigInt or
            // SmallInt value here throws; pair this method with Int parameters.
            value = (int?)p.Value;
        }
        return value;
    }
    
    public static long? ValueAsLong(this SqlParameter p)
    {
        long? value = null;
        if (p.Value != DBNull.Value)
        {
            // Unboxing to long? needs a boxed long, which matches the BigInt parameters from
            // IDParamAsLong and CreateAsBigInt.
            value = (long?)p.Value;
        }
        return value;
    }

    public static bool ValueAsBool(this SqlParameter p)
    {
        // DBNull comes back as false, so a caller cannot tell a database null from false; a Value
        // that is not a boxed bool, including a null reference, makes the cast throw.
        bool value = false;
        if (p.Value != DBNull.Value)
        {
            value = (bool)p.Value;
        }
        return value;
    }
}
