/*
 * Adds and lists local user accounts on a machine through the WinNT directory provider, by default
 * on the current machine. axMachineUser is a plain holder for name, full name, description and
 * password. AddUser sets the password, description and account properties on a new child entry,
 * then commits. GetUsers reads back name, full name and description, but not the password.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.ComponentModel;

namespace MelsaRia.Tools
{
  public class axMachineUser
  {
    string m_strName;
    string m_strFullName;
    string m_strDesc;
    string m_strPassword;

    public string Name
    {
      get { return m_strName; }
      set { m_strName = value; }
    }
    public string FullName
    {
      get { return m_strFullName; }
      set { m_strFullName = value; }
    }
    public string Description
    {
      get { return m_strDesc; }
      set { m_strDesc = value; }
    }
    public string Password
    {
      get { return m_strPassword; }
      set { m_strPassword = value; }
    }
  }
  public static class axMachineUsers
  {
    static public bool AddUser(axMachineUser user)
    {
      return AddUser(System.Environment.MachineName, user);
    }
    /// <summary>
    /// Returns true or rethrows, because the catch block throws after setting the flag. The entry
    /// is created, its password is set and its properties are added in that order, and nothing is
    /// saved until CommitChanges.
    /// </summary>
    static public bool AddUser(string strMachineName, axMachineUser user)
    {
      bool blnSuccess = true;

      try
      {
        DirectoryEntry de;
        de = new DirectoryEntry("WinNT://" + strMachineName + ",computer").Children.Add(user.Name, "user");

        de.Invoke("SetPassword", new object[] { user.Password });
        de.Properties["Description"].Add(user.Description);
        de.Properties["PasswordExpired"].Add(0);
        de.Properties["PasswordAge"].Add(0);
        de.Properties["Userflags"].Add(65536);
        de.CommitChanges();
      }
      catch
      {
        blnSuccess = false;
        throw;
      }

      return blnSuccess;
    }
    static public List<axMachineUser> GetUsers()
    {
      return GetUsers(System.Environment.MachineName);
    }
    /// <summary>
    /// Keeps only children whose schema class is User. Each user's FullName and Description are
    /// read from the property's Value with ToString.
    /// </summary>
    static public List<axMachineUser> GetUsers(string strMachineName)
    {
      List<axMachineUser> users = new List<axMachineUser>();

      foreach (DirectoryEntry entry in new DirectoryEntry("WinNT://" + strMachineName + ",computer").Children)
      {
        if (entry.SchemaClassName == "User")
        {
          axMachineUser user = new axMachineUser();
          user.Name = entry.Name;
          user.FullName = entry.Properties["FullName"].Value.ToString();
          user.Description = entry.Properties["Description"].Value.ToString();

          users.Add(user);
        }
      }

      return users;
    }

  }

}
