// Stand-in for the platform billing SDK the maker's InAppStore sits on: no account and no payment, so every purchase answers "not bought" unless a test's own call has paid for the product.
using System;
using System.Collections.Generic;

namespace Billing
{
	/// <summary>
	/// The answer to a purchase request.
	/// </summary>
	public enum BillingResponse
	{
		Purchased,
		UserCancelled,
		Error
	}

	public static class BillingClient
	{
		private static readonly HashSet<string> s_PaidProductIds = new HashSet<string>();

		/// <summary>
		/// The license key given at connection.
		/// </summary>
		public static string LicenseKey { get; private set; }

		public static bool IsConnected { get; private set; }

		/// <summary>
		/// Whether the device forbids purchases (parental controls). None in this build.
		/// </summary>
		public static bool ArePurchasesRestricted
		{
			get { return false; }
		}

		/// <summary>
		/// Whether the signed-in account is a test (sandbox) account. There is no account in this build.
		/// </summary>
		public static bool IsSandboxAccount
		{
			get { return false; }
		}

		public static void Connect(string licenseKey)
		{
			LicenseKey = licenseKey;
			IsConnected = true;
		}

		/// <summary>
		/// Asks to buy <paramref name="productId"/>. Nobody pays here: the answer is UserCancelled,
		/// unless a test has called <see cref="TestPayFor"/> for the product (then Purchased).
		/// </summary>
		public static void Purchase(string productId, Action<string, BillingResponse> onAnswer)
		{
			BillingResponse response;

			if (!IsConnected || string.IsNullOrEmpty(productId))
			{
				response = BillingResponse.Error;
			}
			else if (s_PaidProductIds.Contains(productId))
			{
				response = BillingResponse.Purchased;
			}
			else
			{
				response = BillingResponse.UserCancelled;
			}

			if (onAnswer != null)
			{
				onAnswer(productId, response);
			}
		}

		/// <summary>
		/// Answers the ids of the products the account owns: only those a test has paid for.
		/// </summary>
		public static void RestorePurchases(Action<bool, List<string>> onAnswer)
		{
			List<string> owned = new List<string>(s_PaidProductIds);

			if (onAnswer != null)
			{
				onAnswer(IsConnected, owned);
			}
		}

		#region Test hooks (called by tests only)

		/// <summary>
		/// Test hook: the account pays for <paramref name="productId"/>; its next purchase request answers Purchased
		/// and restores return it. Nothing in the game calls this.
		/// </summary>
		public static void TestPayFor(string productId)
		{
			if (!string.IsNullOrEmpty(productId))
			{
				s_PaidProductIds.Add(productId);
			}
		}

		/// <summary>
		/// Test hook: forgets every payment and the connection.
		/// </summary>
		public static void TestReset()
		{
			s_PaidProductIds.Clear();
			IsConnected = false;
			LicenseKey = null;
		}

		#endregion
	}
}
