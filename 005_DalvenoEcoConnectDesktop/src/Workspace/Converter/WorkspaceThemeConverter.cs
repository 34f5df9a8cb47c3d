/*
 * Maps six theme names to AvalonDock theme objects; IsNameValid and FromString accept exactly the
 * same case-sensitive strings. IsNameValid lets callers test a name without catching the
 * ArgumentException that FromString throws for unknown names. A null name throws in both.
 */
using System;
using AvalonDock.Themes;

namespace Dalveno.EcoConnectDesktop.Workspace.Converter
{
   public class WorkspaceThemeConverter
   {
      public const string AeroTheme = "Aero";
      public const string VS2010Theme = "VS2010";
      public const string MetroTheme = "Metro";
      public const string ClassicTheme = "Classic";
      public const string ExpressionL  = "ExpressionL";
      public const string ExpressionD = "ExpressionD";

      public static bool IsNameValid(string testName) {
         if (testName.Equals(AeroTheme)) return true;
         if (testName.Equals(VS2010Theme)) return true;
         if (testName.Equals(MetroTheme)) return true;
         if (testName.Equals(ClassicTheme)) return true;
         if (testName.Equals(ExpressionL)) return true;
         if (testName.Equals(ExpressionD)) return true;
         return false;
      }

      /// <summary>
      /// Builds a new theme object on every call; "Classic" maps to GenericTheme.
      /// </summary>
      public static Theme FromString(string id)
      {
         if (id.Equals(AeroTheme)) return new AeroTheme();
         if (id.Equals(VS2010Theme)) return new VS2010Theme();
         if (id.Equals(MetroTheme)) return new MetroTheme();
         if (id.Equals(ClassicTheme)) return new GenericTheme();
         if (id.Equals(ExpressionL)) return new ExpressionLightTheme();
         if (id.Equals(ExpressionD)) return new ExpressionDarkTheme();
         throw new ArgumentException("Invalid theme name.");
      }
   }
}
