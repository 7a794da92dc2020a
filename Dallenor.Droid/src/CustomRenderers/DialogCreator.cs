/*
 * Shows a text-entry dialog on Android and reports its outcome through one callback: OK passes
 * true with the typed text, while Cancel and backing out pass false with null. The Forms keyboard
 * type and password flag are turned into Android input-type bits. A positive maximum length adds a
 * length filter, plus a digits-only filter when the keyboard is numeric.
 */
using System;
using Dallenor.Extensions;
using Dallenor.Views;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Xamarin.Forms;
using AlertDialog = Android.App.AlertDialog;
using Application = Android.App.Application;
#pragma warning disable CS0618 // ignore obsolete warning

namespace Dallenor.Droid.CustomRenderers {
  public class DialogCreator : Java.Lang.Object, IDialogCreator {
    public void DisplayEntryDialog (EntryDialog dialog, Action<DialogClosedEventArgs> closedCallback) {
      var et = new Android.Widget.EditText (Forms.Context);
      et.InputType = ConvertToInputType (dialog.KeyboardType, dialog.IsPassword);

      if (dialog.MaxLength > 0) {
        var lengthFilter = new Android.Text.InputFilterLengthFilter (dialog.MaxLength);
        if (dialog.KeyboardType == Keyboard.Numeric) {
          et.SetFilters (new IInputFilter[] { lengthFilter, new OnlyNumbersFilter () });
        } else {
          et.SetFilters (new[] { lengthFilter });
        }
      }

      // This id lets the OK handler find the field again from the dialog it receives as sender.
      et.Id = Resource.Id.AlertDialogGenericInput;
      new AlertDialog.Builder (Forms.Context)
         .SetTitle (dialog.Title)
         .SetMessage (dialog.Message)
         .SetView (et)
         .SetOnCancelListener (new DismissListener (closedCallback))
         .SetNegativeButton (global::Android.Resource.String.Cancel, (s, e) => {
           closedCallback (new DialogClosedEventArgs (false, null));
         })
         .SetPositiveButton (global::Android.Resource.String.Ok, (s, e) => {
           var alert = s as AlertDialog;
           var inputEt = alert.FindViewById<Android.Widget.EditText> (Resource.Id.AlertDialogGenericInput);
           closedCallback (new DialogClosedEventArgs (true, inputEt.Text));
         })
         .Show ();

      // The margins are applied after Show, once the field sits in the dialog's layout and has
      // layout parameters to change.
      var px = (int) Forms.Context.Resources.GetDimension (Resource.Dimension.alert_dialog_input_margin);
      var p = et.LayoutParameters as ViewGroup.MarginLayoutParams;
      p.LeftMargin = px;
      p.RightMargin = px;

    }

    private static InputTypes ConvertToInputType (Keyboard keyboardType, bool isPassword) {
      var type = KeyboardToInputType (keyboardType);

      // The class is compared whole, so phone (class 3) gets neither; the password variation
      // replaces any other variation, such as Url or Email.
      if (isPassword && (type & InputTypes.MaskClass) == InputTypes.ClassText) {
        // For example, Email is ClassText | TextVariationEmailAddress; clearing the variation bits
        // and adding TextVariationPassword gives a masked plain-text field.
        type = (type & ~InputTypes.MaskVariation) | InputTypes.TextVariationPassword;
      }
      if (isPassword && (type & InputTypes.MaskClass) == InputTypes.ClassNumber) {
        // Numeric keeps NumberFlagDecimal, a flag outside the variation mask, and gains the number
        // password variation.
        type = (type & ~InputTypes.MaskVariation) | InputTypes.NumberVariationPassword;
      }
      return type;
    }

    /// <summary>
    /// Maps each standard Forms keyboard to Android input-type bits. Any other keyboard yields
    /// InputTypes.Null, which Android treats as having no text input type.
    /// </summary>
    public static InputTypes KeyboardToInputType (Keyboard keyboard) {
      var result = InputTypes.Null;

      if (keyboard == Keyboard.Default) {
        result = InputTypes.ClassText;
      } else if (keyboard == Keyboard.Chat) {
        result = InputTypes.ClassText | InputTypes.TextFlagCapSentences |
                    InputTypes.TextFlagNoSuggestions;
      } else if (keyboard == Keyboard.Email) {
        result = InputTypes.ClassText | InputTypes.TextVariationEmailAddress;
      } else if (keyboard == Keyboard.Numeric) {
        result = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;
      } else if (keyboard == Keyboard.Telephone) {
        result = InputTypes.ClassPhone;
      } else if (keyboard == Keyboard.Text) {
        result = InputTypes.ClassText | InputTypes.TextFlagCapSentences;
      } else if (keyboard == Keyboard.Url) {
        result = InputTypes.ClassText | InputTypes.TextVariationUri;
      } else {
        result = InputTypes.Null;
      }
      return result;
    }

    class DismissListener : Java.Lang.Object, IDialogInterfaceOnCancelListener {

      private readonly Action<DialogClosedEventArgs> closedCallback;

      public DismissListener (Action<DialogClosedEventArgs> closedCallback) {
        this.closedCallback = closedCallback;
      }

      /// <summary>
      /// Cancel fires on the back key or a touch outside the dialog, not on the buttons, so each
      /// way of closing reports once.
      /// </summary>
      public void OnCancel (IDialogInterface dialog) {
        closedCallback (new DialogClosedEventArgs (false, null));
      }
    }

    class OnlyNumbersFilter : Java.Lang.Object, IInputFilter {
      /// <summary>
      /// Returning null keeps the change as typed, and returning an empty string drops the whole
      /// inserted range if any character in it is not a digit. For example, pasting "12a" inserts
      /// nothing, while typing "7" is kept.
      /// </summary>
      public Java.Lang.ICharSequence FilterFormatted (Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend) {
        for (var i = start; i < end; i++) {
          if (!Java.Lang.Character.IsDigit (source.CharAt (i))) {
            return new Java.Lang.String ("");
          }
        }
        return null;
      }
    }
  }
}
