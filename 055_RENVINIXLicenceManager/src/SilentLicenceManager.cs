/*
 * Applies one or more licence files from command-line arguments without the interactive UI, and
 * binds them to exactly one team or consortium. ApplyLicence parses the switches and builds the
 * list of .lic files. For each file it runs an Import method that merges the file into the shared
 * static licence and checks the name, then an Apply method that records the choice under the
 * current user's Licencing registry key and writes the licence file. Registry values read before
 * the loop decide whether an unchanged selection still needs writing. Failures are collected per
 * file and reported together in one message box.
 */
using M = RENVINIX.LicenceRoutines.Licence;
using E = RENVINIX.LicenceRoutines.Enumerators;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RENVINIX.LicenceRoutines.Licence;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using System.Security;

namespace RENVINIX.LicenceManager
{
  public class SilentLicenceManager
  {
    #region " Properties / Fields "
    /// <summary>
    /// Shared merged licence, recreated at the start of each ApplyLicence call, so files accumulate
    /// only within one run.
    /// </summary>
    private static M.License licence = null;
    /// <summary>
    /// Set by the import methods and checked by the Apply methods. No member clears it, so once any
    /// file has been merged, every later Apply call writes.
    /// </summary>
    private static Boolean SaveLicence { get; set; }
    /// <summary>
    /// Team value read from the registry before any file is applied; it stays null when the key or
    /// value is absent.
    /// </summary>
    private static String OriginalTeam { get; set; }
    private static String OriginalConsortium { get; set; }
    #endregion " Properties / Fields "

    #region " Methods "
    /// <summary>
    /// Switches may come in any order, and a repeated switch overrides the earlier one. A help
    /// switch or an invalid value stops processing after the help dialog, before any licence is
    /// touched.
    /// </summary>
    public static void ApplyLicence(String[] args)
    {
      licence = new M.License();
      var licencePath = string.Empty;
      var teamProvided = false;
      var consortiumProvided = false;
      var activeTeam = string.Empty;
      var activeConsortium = string.Empty;

      var folderSupplied = false;
      foreach (String arg in args)
      {
        if (arg == "/?" || arg == "/help")
        {
          DisplayHelp();
          return;
        }
        else if (arg.StartsWith("/licencefile:", StringComparison.CurrentCultureIgnoreCase))
        {
          if (arg.Split(':').Length == 1)
          {
            DisplayHelp("No folder or licence file was supplied as the licencefile arguement. Please check and try again.");
            return;
          }
          // Everything after the first colon is the path, so a drive letter such as C:\Licences
          // survives intact.
          licencePath = arg.Substring(arg.IndexOf(':') + 1);
          if (!File.Exists(licencePath) && !Directory.Exists(licencePath))
          {
            DisplayHelp(string.Format("The folder or licence file ({0}) supplied as the licencefile arguement does not exist. Please check and try again.", licencePath));
            return;
          }
          // A folder is expanded later into its .lic files; otherwise the path is treated as a
          // single file.
          folderSupplied = Directory.Exists(licencePath);
        }
        else if (arg.StartsWith("/team:", StringComparison.CurrentCultureIgnoreCase))
        {
          // A name that contains a colon splits into more than two parts and is rejected.
          String[] words = arg.Split(':');
          if (words.Length != 2)
          {
            DisplayHelp("No Team name was supplied as the team arguement. Please check and try again.");
            return;
          }
          teamProvided = true;
          activeTeam = words[1];
        }
        else if (arg.StartsWith("/consortium:", StringComparison.CurrentCultureIgnoreCase))
        {
          String[] words = arg.Split(':');
          if (words.Length != 2)
          {
            DisplayHelp("No Consortium name was supplied as the Consortium arguement. Please check and try again.");
            return;
          }
          consortiumProvided = true;
          activeConsortium = words[1];
        }
      }
      // Because | binds tighter than &&, this reads (team or consortium) and (not both), so
      // exactly one of the two switches must be given. With neither or both, the error branch
      // runs.
      if (teamProvided | consortiumProvided && teamProvided != consortiumProvided)
      {
        var licenceFiles = new List<string>();

        if (folderSupplied)
          licenceFiles.AddRange(Directory.EnumerateFiles(licencePath).Where(path => path.EndsWith(".lic", StringComparison.CurrentCultureIgnoreCase)));
        else
          licenceFiles.Add(licencePath);

        int licencesAppliedSuccessfully = 0;
        // Captured before the loop, so the Apply methods compare against the values that existed
        // before this run changed the registry.
        GetOriginalTeam();
        GetOriginalConsortium();
        var licencingErrorMessage = new StringBuilder();
        foreach (var licenceFile in licenceFiles)
        {
          // A failure in one file is recorded and the loop moves on; files merged earlier stay in
          // the shared licence.
          try
          {
            if (teamProvided)
            {
              ImportTeamFromCommandLine(licenceFile, activeTeam);
              ApplyTeamLicenceFromCommandLine(activeTeam);
            }
            else
            {
              ImportConsortiumFromCommandLine(licenceFile, activeConsortium);
              ApplyConsortiumLicenceFromCommandLine(activeConsortium);
            }
            licencesAppliedSuccessfully += 1;
          }
          catch (Exception ex)
          {
            licencingErrorMessage.AppendLine(string.Format("{0} failed to apply: - {1}", licenceFile, ex.Message));
          }
        }
        // Example: with three files where the second throws, the message reads "Applying
        // licence(s) failed, 2 of 3 completed" followed by that file's error. When every file
        // succeeds, no message is shown.
        if (licencesAppliedSuccessfully != licenceFiles.Count)
        {
          var messageText = new StringBuilder();
          messageText.AppendLine(string.Format("Applying licence(s) failed, {0} of {1} completed", licencesAppliedSuccessfully, licenceFiles.Count));
          messageText.AppendLine("The licences that failed to apply are:");
          messageText.Append(licencingErrorMessage);
          MessageBox.Show(messageText.ToString(), "Error");
        }
      }
      else
      {
        MessageBox.Show("Only a Team or Consortium name can be supplied. Please check and try again.", "Error");
        DisplayHelp();
      }
    }

    /// <summary>
    /// With no error text the title is Help; otherwise an error line is prepended and the title
    /// becomes Error. The same usage text follows in both cases.
    /// </summary>
    private static void DisplayHelp(string errorText = "")
    {
      StringBuilder messageText = new StringBuilder();

      string title = "Help";

      if (string.IsNullOrEmpty(errorText))
      {
        messageText.AppendLine(title);
      }
      else
      {
        title = "Error";
        messageText.AppendLine(string.Format("Error: {0}", errorText));
      }
      messageText.AppendLine(string.Empty);
      messageText.AppendLine("NB: Please note that is currently unsupported functionality");
      messageText.AppendLine(string.Empty);
      messageText.AppendLine("When you run the LicenceManager from command line, you MUST specify either both /LicenceFile:PathToLicenceFile /Team:TeamName or /LicenceFile:PathToLicenceFile /Consortium:ConsortiumName on the command line");
      messageText.AppendLine(string.Empty);
      messageText.AppendLine("Usage:");
      messageText.AppendLine("      LicenceManager.exe /LicenceFile:[Path To Licence File or Folder] /Team:[Name of a valid Team]");
      messageText.AppendLine("      LicenceManager.exe /LicenceFile:[Path To Licence File or Folder] /Consortium:[Name of a valid Consortium]");
      messageText.AppendLine(string.Empty);
      messageText.AppendLine("Parameters:");
      messageText.AppendLine("    LicenceFile: Path to a directory containing licences or a specific licence file stored on the local hard drive.");
      messageText.AppendLine("    Team:        Name of the team that is to be applied to the programs to be licenced.");
      messageText.AppendLine("    Consortium:  Name of the Consortium that is to be applied to the programs to be licenced.");

      MessageBox.Show(messageText.ToString(), title);
    }

    /// <summary>
    /// Reads the registry only while the cached value is null, so a value found on an earlier call
    /// is reused.
    /// </summary>
    private static void GetOriginalTeam()
    {
      if (OriginalTeam == null)
      {
        RegistryKey rkConfigLocation = Registry.CurrentUser.OpenSubKey(string.Format("SOFTWARE\\{0}\\Licencing", M.License.RegistryLocation));
        if (rkConfigLocation != null)
        {
          OriginalTeam = (string)rkConfigLocation.GetValue("Team");
          rkConfigLocation.Close();
        }
      }
    }

    private static void GetOriginalConsortium()
    {
      if (OriginalConsortium == null)
      {
        RegistryKey rkConfigLocation = Registry.CurrentUser.OpenSubKey(string.Format("SOFTWARE\\{0}\\Licencing", M.License.RegistryLocation));
        if (rkConfigLocation != null)
        {
          OriginalConsortium = (string)rkConfigLocation.GetValue("Consortium");
          rkConfigLocation.Close();
        }
      }
    }

    /// <summary>
    /// Merges the file first and then checks every program in the combined licence, not only those
    /// from this file. A program from an earlier file that lacks the team therefore makes this file
    /// fail too.
    /// </summary>
    private static void ImportTeamFromCommandLine(string file, string activeTeam)
    {
      License importLicence = new M.License(file);
      licence.Merge(importLicence);
      SaveLicence = true; // Save the licence file after the import.      

      foreach (var program in licence.GetPrograms())
      {
        // Team names match case-insensitively. A program with no teams at all also fails the
        // check, because All is true on an empty list.
        if (program.GetTeams().All(t => !t.Name.Equals(activeTeam, StringComparison.CurrentCultureIgnoreCase)))
        {
          throw new ArgumentException("The team name that you supplied does not exist for the program " + program.ProgramName + " being licenced.", activeTeam);
        }

        switch (program.Status)
        {
          case E.LicenseStatus.NotSet:
          case E.LicenseStatus.Expired:
            // Remove the program from the licence properties, as it isn't
            // relevant to this configuration.
            // bug514 - if the program is marked unlimited or enabled it will have been
            // left in the collection.
            licence.Remove(program);
            break;
        }
      }
    }

    /// <summary>
    /// Returns without merging when any already-merged program shares a UniqueId with one in this
    /// file. The caller still counts that file as applied.
    /// </summary>
    private static void ImportConsortiumFromCommandLine(string file, string activeConsortium)
    {
      License importLicence = new M.License(file);
      //bug 1029493
      if (licence.GetPrograms().Any(previousProgram =>
      importLicence.GetPrograms().Any(newProgram => previousProgram.UniqueId == newProgram.UniqueId)))
      {
        //do not proceed if there is a existing programme that has the same uniqueId. 
        return;
      }
      licence.Merge(importLicence);
      SaveLicence = true; // Save the licence file after the import.      

      // ToList takes a snapshot, so removing programs inside the loop does not change the
      // collection being enumerated.
      foreach (var program in licence.GetPrograms().ToList())
      {
        //bug 1029493
        if (importLicence.GetPrograms().Select(newProgram=>newProgram.ProgramName).Contains(program.ProgramName))
        {
          if (program.GetConsortiums().All(t => !t.Name.Equals(activeConsortium, StringComparison.CurrentCultureIgnoreCase)))
          {
            throw new ArgumentException("The consortium name that you supplied does not exist for the program " + program.ProgramName + " being licenced.", activeConsortium);
          }

          switch (program.Status)
          {
            case E.LicenseStatus.NotSet:
            case E.LicenseStatus.Expired:
              // Remove the program from the licence properties, as it isn't
              // relevant to this configuration.
              // bug514 - if the program is marked unlimited or enabled it will have been
              // left in the collection.
              licence.Remove(program);
              break;
          }
        }
      }
    }

    /// <summary>
    /// Skips all writing only when nothing was imported and the registry team already equals the
    /// requested one, using a case-sensitive comparison.
    /// </summary>
    private static void ApplyTeamLicenceFromCommandLine(string activeTeam)
    {
      if (SaveLicence || OriginalTeam != activeTeam)
      {
        try
        {
          // If the key does not exist, nothing is written to the registry, but the licence file
          // below is still written.
          RegistryKey rkConfigLocation = Registry.CurrentUser.OpenSubKey(string.Format("SOFTWARE\\{0}\\Licencing", M.License.RegistryLocation), RegistryKeyPermissionCheck.ReadWriteSubTree);
          if (rkConfigLocation != null)
          {
            rkConfigLocation.SetValue("Team", activeTeam);
            // Clearing Consortium keeps the registry holding a team or a consortium, not both.
            rkConfigLocation.SetValue("Consortium", string.Empty);
            // The timestamp uses the current culture's date format.
            rkConfigLocation.SetValue("Update", DateTime.Now.ToString());
            rkConfigLocation.Close();
          }
        }
        catch (SecurityException se)
        {
          // Wrapped in a plain Exception so that ApplyLicence's catch reports it alongside the
          // file name.
          throw new Exception("Unable to update registry, error: '" + se.Message + "'");
        }

        // We want to make sure the Hardware ID and days remaining are updated
        licence.WriteLicenceFile();
      }
    }

    /// <summary>
    /// Same steps as the team version, but it writes the consortium and clears Team.
    /// </summary>
    private static void ApplyConsortiumLicenceFromCommandLine(string activeConsortium)
    {
      if (SaveLicence || OriginalConsortium != activeConsortium)
      {
        try
        {
          RegistryKey rkConfigLocation = Registry.CurrentUser.OpenSubKey(string.Format("SOFTWARE\\{0}\\Licencing", M.License.RegistryLocation), RegistryKeyPermissionCheck.ReadWriteSubTree);
          if (rkConfigLocation != null)
          {
            rkConfigLocation.SetValue("Team", string.Empty);
            rkConfigLocation.SetValue("Consortium", activeConsortium);
            rkConfigLocation.SetValue("Update", DateTime.Now.ToString());
            rkConfigLocation.Close();
          }
        }
        catch (SecurityException se)
        {
          throw new Exception("Unable to update registry, error: '" + se.Message + "'");
        }

        // We want to make sure the Hardware ID and days remaining are updated
        licence.WriteLicenceFile();
      }
    }
    #endregion " Methods "
  }
}
