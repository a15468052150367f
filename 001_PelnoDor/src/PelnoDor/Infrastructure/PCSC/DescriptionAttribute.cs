using System;
using System.Reflection;

namespace PelnoDor.Infrastructure.PCSC
{
	/// <summary>
	/// Represent return code description
	/// </summary>
	internal class DescriptionAttribute : Attribute
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public DescriptionAttribute(string description)
		{
			Description = description;
		}

		/// <summary>
		/// Gets or sets the description associated with return code
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// Gets value of <see cref="DescriptionAttribute"/> attribute for <seealso cref="Enum"/>-value in case it exists, otherwise - default message.
		/// </summary>
		public static String GetEnumDescription(Enum enumVal)
		{
			Type type = enumVal.GetType();
			// An enum number with no named member, such as an undefined value, yields no members
			// and gets the generic card error text.
			MemberInfo[] memInfo = type.GetMember(enumVal.ToString());

			// Check whether valid enumVal or not
			if (memInfo.Length == 0)
				return "Ошибка работы с картой.";

			// Check attribute's existence
			var attributes = memInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
			if (attributes.Length == 0)
				return "Ошибка работы с картой.";

			// Only the first DescriptionAttribute on the member is used.
			return ((DescriptionAttribute)attributes[0]).Description;
		}
	}
}
