/*
 * Reports fields whose names match the "M-*" mask and that no program reads or changes. Each field
 * ID's program usages are looked up and folded into one FieldUsed record per field name, stored in
 * a FieldUsedCollection. Fields that are never modified, referenced, tested or qualified are
 * printed. Their lines are also written to a text file named by the first argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TheDictionary;
using Ixnovel.Base;
using Ixnovel.Dictionary;
using System.IO;

namespace IdentifyUnreferencedDbFields
{
    internal static class Program
    {
        private static Configuration _config;
        
        private static void Main(string[] args)
        {            
            Cobol.SetQuabeVexEnvironment();            
            
            // The configuration is restored and applied before any dictionary query, because both
            // lookups below take it as an argument.
            _config = new Configuration();
            _config.Restore();
            _config.SetEnvironmentVariables();

            // An empty first argument also falls back to the default name, so running with ""
            // still writes to UnreferencedDbFields.txt.
            string fileName = "UnreferencedDbFields.txt";
            if (args.Any())
                fileName = args[0];
            if(string.IsNullOrEmpty(fileName))
                fileName = "UnreferencedDbFields.txt";

            List<string> orphanLines = new List<string>();
            
            var fields = CobolDictionary.ListFieldIDsMatchingMask("M-*", _config, string.Empty);

            FieldUsedCollection fieldsSeen = new FieldUsedCollection();
            // This query is lazy: FindPgmsUsingThisFieldID runs for each ID only as the loop below
            // enumerates, and results of class WorkingStorageRecord are dropped.
            var fieldsList = from field in fields
                             select CobolDictionary.FindPgmsUsingThisFieldID(field.Id, _config)
                                 into thefield
                                 where thefield.Class != Field.ClassType.WorkingStorageRecord
                                 select thefield;

            foreach (var field in fieldsList)
            {
                FieldUsed fieldUsed;
                // Several IDs can resolve to the same Name. The earlier record is taken out and
                // re-added after the loop, so flags accumulate. For example, one ID that is only
                // defined and another that is referenced give a single record with both Defined
                // and Referenced set.
                if (fieldsSeen.ContainsKey(field.Name))
                {
                    fieldUsed = fieldsSeen[field.Name];
                    fieldsSeen.Remove(field.Name);
                }
                else
                {
                    fieldUsed = new FieldUsed(field.Name);
                }

                foreach (ProgramsUsingThisField programUsingThisField in field.FieldsUsedBy)
                {
                    // Usage values not listed leave every flag unchanged. ExecutionThrough counts
                    // as Executed, and CopyMemberExpansion counts as Defined.
                    switch (programUsingThisField.Usage)
                    {
                        case ProgramsUsingThisField.UsageTypes.Definition:
                            fieldUsed.Defined = true;
                            break;
                        case ProgramsUsingThisField.UsageTypes.Qualification:
                            fieldUsed.Qualified = true;
                            break;
                        case ProgramsUsingThisField.UsageTypes.Reference:
                            fieldUsed.Referenced = true;
                            break;
                        case ProgramsUsingThisField.UsageTypes.Modification:
                            fieldUsed.Modified = true;
                            break;
                        case ProgramsUsingThisField.UsageTypes.Test:
                            fieldUsed.Tested = true;
                            break;
                        case ProgramsUsingThisField.UsageTypes.Execution:
                            fieldUsed.Executed = true;
                            break;
                        case ProgramsUsingThisField.UsageTypes.ExecutionThrough:
                            fieldUsed.Executed = true;
                            break;
                        case ProgramsUsingThisField.UsageTypes.Called:
                            fieldUsed.Called = true;
                            break;
                        case ProgramsUsingThisField.UsageTypes.CopyMemberExpansion:
                            fieldUsed.Defined = true;
                            break;
                    }
                }
                try
                {
                    // Because any existing key was removed above, Add succeeds for repeated names.
                    // Any exception here is printed and rethrown, which ends the run before the
                    // file is written.
                    fieldsSeen.Add(field.Name, fieldUsed);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    throw;
                }
            }

            // Defined, Executed and Called do not count as use. A field that is only defined or
            // executed is still reported.
            var orphanList = from pair in fieldsSeen
                       select pair.Value into fieldUsed
                       where !fieldUsed.Modified && !fieldUsed.Referenced && !fieldUsed.Tested && !fieldUsed.Qualified
                       select fieldUsed.ToString();
                             
            foreach (string orphanLine in orphanList)
            {
                Console.WriteLine(orphanLine);
                orphanLines.Add(orphanLine);
            }            
            
            string[] linesToWrite = new string[orphanLines.Count()];
            orphanLines.CopyTo(linesToWrite);

            // WriteAllLines replaces any existing file of that name, and writes an empty file when
            // no field is reported.
            File.WriteAllLines(fileName, linesToWrite);

            Console.WriteLine(linesToWrite.Count() + " orphan programs found. Program names written to file: " + fileName);
        }
    }
}
