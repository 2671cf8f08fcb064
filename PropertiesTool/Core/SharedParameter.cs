/*
 * Reads every .txt file under a folder, searched recursively, as a tab-separated Revit shared
 * parameter file and returns one flat list of its PARAM entries, keeping duplicates across files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PropertiesTool.ViewModels.Objects;

namespace PropertiesTool.Core;

internal static class SharedParameter
{
   public static List<SharedParameterFile> GetSharedParameters(string path)
   {
      var sharedParameterFiles = new List<SharedParameterFile>();
      var files = Directory.GetFiles(path, "*.txt", SearchOption.AllDirectories);
      foreach (string file in files)
      {
         // Group ids are numbered per file.
         var groupParameterSharedFiles = new List<GroupSharedParameter>();
         var textFile = File.ReadAllLines(file);
         foreach (string line in textFile)
         {
            string[] split = line.Split('\t');
            // Only GROUP and PARAM lines are used; header, comment and blank lines match no case
            // and are skipped.
            switch (split[0])
            {
               case "GROUP":
                  groupParameterSharedFiles.Add(new GroupSharedParameter
                  {
                     Id = int.Parse(split[1]),
                     Name = split[2]
                  });
                  break;
               case "PARAM":
                  // The group id in column 5 must appear on an earlier GROUP line of the same
                  // file, otherwise Group is null; columns 6 and 8 hold 0 or 1, and "1" gives
                  // true.
                  sharedParameterFiles.Add(new SharedParameterFile
                  {
                     Name = split[2],
                     Group = groupParameterSharedFiles.Where(x => x.Id == int.Parse(split[5])).Select(x => x.Name)
                        .FirstOrDefault(),
                     Type = split[3],
                     Description = split[7],
                     Guid = split[1],
                     IsModifiable = Convert.ToBoolean(Convert.ToInt32(split[8])),
                     IsVisible = Convert.ToBoolean(Convert.ToInt32(split[6]))
                  });
                  break;
            }
         }
      }

      return sharedParameterFiles;
   }
}
