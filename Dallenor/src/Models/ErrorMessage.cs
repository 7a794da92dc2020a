/*
 * Turns an exception into a localized title and description for display. A database write failure
 * gets a fixed message, and a DallenorException supplies its own resource keys. Anything else,
 * including null, falls back to the generic error text.
 */
using Dallenor.Exceptions;
using System;

namespace Dallenor.Models
{
	static class ErrorMessage
	{
		public static Error CreateMessage(Exception e)
		{
			if (e is DatabaseWriteException)
			{
				return new Error(
					Strings.Localization.Error,
					Strings.Localization.ErrorDatabaseWriteException
				);
			}
			if (e is DallenorException)
			{
				var ae = e as DallenorException;
				var titleString = Strings.StringResources.Get(ae.TitleLocalizationKey);
				var descString = Strings.StringResources.Get(ae.LocalizationKey);
				return new Error(titleString, descString);
			}
			return new Error(
				Strings.Localization.Error,
				Strings.Localization.GenericError
			);
		}
	}

	class Error
	{
		public string Title
		{
			get;
		}

		public string Description
		{
			get;
		}

		public Error(string title, string description)
		{
			Title = title;
			Description = description;
		}
	}
}
