using ApiService.Customers;
using ApiService.Utility;
using System;
using System.Linq;

namespace ApiService.Extensions
{
    public static class CustomerExtensions
    {
        /// <summary>
        /// Returns the name from the varchar stored in the database
        /// </summary>
        /// <param name="customerIdDb">The db varchar representing the customerId</param>
        /// <returns>The name associated with Id, otherwhise an empty string</returns>
        public static string GetCustomerName(this string customerIdDb)
        {
            // TryParse ignores case and also accepts numeric text. A number with no defined member
            // then finds no field below and yields an empty string.
            if (!string.IsNullOrWhiteSpace(customerIdDb) && Enum.TryParse(customerIdDb, true, out e_CustomerId id))
            {
                return id.GetCustomerName();
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets an string representing the Customer decoding its Enum
        /// </summary>
        /// <param name="customerId">The <see cref="e_CustomerId"/> enum that represent the customer associated with an account</param>
        /// <returns>The customer represented by the <see cref="e_CustomerId"/> enum member</returns>
        public static string GetCustomerName(this e_CustomerId customerId)
        {
            var type = typeof(e_CustomerId);
            // Values with no named member have no field here. For a value shared by several names,
            // ToString picks one of them.
            System.Reflection.FieldInfo memInfo = type.GetField(customerId.ToString());
            if (memInfo != null && memInfo.IsDefined(typeof(CustomerIdAttribute), false))
            {
                var attr = memInfo.GetCustomAttributes(typeof(CustomerIdAttribute), false).FirstOrDefault() as CustomerIdAttribute;

                if (attr != null)
                {
                    return attr.Customer;
                }
            }

            return string.Empty;
        }
    }
}
