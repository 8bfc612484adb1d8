/*
 * Keeps a newest-first opponent history as text lines in a file under the app's persistent data
 * path, with one name and PVID pair per line. Add and Load delete the file when any exception
 * occurs.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

/**
 * 対戦履歴.
 */
public class PvHistory
{
  public string name;
  public string pvid;
}

/**
 * 対戦履歴マネージャ.
 */
public static class PvHistoryManager
{

  private static string GetFilePath()
  {
    return Path.Combine(Application.persistentDataPath, "pvhistory");
  }

  public static void Add(PvHistory history)
  {

    try
    {
      var writeList = new List<string>();

      // The new entry goes first and at most 99 older lines follow, so the file never holds more
      // than 100 lines.
      writeList.Add(history.name +MyLib.Define.PERIOD + history.pvid);

      var filePath = GetFilePath();

      if (File.Exists(filePath))
      {
        var lines = File.ReadAllLines(filePath);

        for (int i = 0; i < 99 && i < lines.Length; i++)
        {
          writeList.Add(lines[i]);
        }
      }

      File.WriteAllLines(filePath, writeList.ToArray());
    }
    catch
    {
      Delete();
    }
  }

  public static List<PvHistory> Load()
  {
    var readList = new List<PvHistory>();

    try
    {
      var filePath = GetFilePath();

      if (File.Exists(filePath))
      {
        var lines = File.ReadAllLines(filePath);

        for (int i = 0; i < lines.Length; i++)
        {
          var sp = lines[i].Split(MyLib.Define.CHAR_PERIOD);

          // Lines that do not split into exactly two parts, such as a name that contains the
          // separator, are skipped.
          if (sp != null && sp.Length == 2)
          {
            readList.Add(new PvHistory
            {
              name = sp[0],
              pvid = sp[1]
            });
          }
        }
      }
    }
    catch
    {
      Delete();
    }

    // An empty list comes back when the file is absent or reading it failed.
    return readList;
  }

  public static void Delete()
  {
    var filePath = GetFilePath();

    if (File.Exists(filePath))
    {
      File.Delete(filePath);
    }
  }
}
