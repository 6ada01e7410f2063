/*
 * Supplies two fixed lists of file names. The first names the program's executables, configuration
 * files, debug symbols, libraries and uninstaller files; the second names two d3dcompiler DLLs.
 */
using System.Collections.Generic;

namespace erpLinker
{
    public static class ListaDostosowywacza
    {
        /// <summary>
        /// Each call builds its list anew, so every call returns each name once.
        /// </summary>
        static List<string> ListaNazw = new List<string>();
        static List<string> ListaNazwPomijanych = new List<string>();
        /// <summary>
        /// Replaces the static field with a new list and returns that same instance. A caller's
        /// changes therefore show in ListaNazw until the next call, but never carry into a list
        /// returned later.
        /// </summary>
        public static List<string> PobierzListe()
        {
            ListaNazw = new List<string>();
            ListaNazw.Add("eLinker.exe");
            ListaNazw.Add("eLinker.exe.CodeAnalysisLog.xml");
            ListaNazw.Add("eLinker.exe.config");
            ListaNazw.Add("eLinker.exe.lastcodeanalysissucceeded");
            ListaNazw.Add("eLinker.pdb");
            ListaNazw.Add("eLinker.vshost.exe");
            ListaNazw.Add("eLinker.vshost.exe.config");
            ListaNazw.Add("EntityFramework.dll");
            ListaNazw.Add("EntityFramework.SqlServer.dll");
            ListaNazw.Add("EntityFramework.SqlServer.xml");
            ListaNazw.Add("EntityFramework.xml");
            ListaNazw.Add("ERPnexo.dll");
            ListaNazw.Add("ERPnexo.dll.config");
            ListaNazw.Add("ERPnexo.pdb");
            ListaNazw.Add("LinkerObjects.dll");
            ListaNazw.Add("LinkerObjects.pdb");
            ListaNazw.Add("PrestaAPI.dll");
            ListaNazw.Add("PrestaAPI.dll.config");
            ListaNazw.Add("PrestaAPI.pdb");
            ListaNazw.Add("RestSharp.dll");
            ListaNazw.Add("RestSharp.xml");
            ListaNazw.Add("System.Data.SqlServerCe.dll");
            ListaNazw.Add("unins000.dat");
            ListaNazw.Add("unins000.exe");
            return ListaNazw;
        }

        /// <summary>
        /// Names whose errors are to be ignored.
        /// </summary>
        public static List<string> PobierzListePomijajBlad()
        {
            // Follows the same rebuild-and-return pattern, giving a new two-element list on each
            // call.
            ListaNazwPomijanych = new List<string>();
            ListaNazwPomijanych.Add("d3dcompiler_47.dll");
            ListaNazwPomijanych.Add("d3dcompiler_43.dll");
            return ListaNazwPomijanych;
        }
    }
}
