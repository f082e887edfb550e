/*
 * Plain data types that the store wrapper hands to game code. ProductData describes a catalog
 * entry, Transaction describes a completed purchase, and the Response subclasses pair a success
 * flag and a message with an optional payload. Success factories always set an empty message,
 * while failure and cancel factories leave the payload null, so callers must check Success before
 * reading it.
 */
using System.Collections.Generic;

namespace InAppPurchase
{
	public class ProductData
	{
		public string title { get; private set; }
		/// <summary>
		/// Kept as the string the store supplies; IOSManager copies StoreKitProduct.price into it
		/// unchanged.
		/// </summary>
		public string price { get; private set; }
		public string description { get; private set; }
		public string productId { get; private set; }
		
		public ProductData(string title_, string price_, string description_, string productId_)
		{
			title = title_;
			price = price_;
			description = description_;
			productId = productId_;
		}
	}
	
	// サーバへの約定結果送信用クラス
	public class Transaction
	{
		public string ProductId;
		public string TransactionId;
		/// <summary>
		/// IOSManager stores the base64 receipt text here as it arrives, without decoding it.
		/// </summary>
		public string Receipt;
		/// <summary>
		/// IOSManager always passes string.Empty.
		/// </summary>
		public string Signature;
		public int Quantity;
		
		public Transaction(string productId_, string transactionId_, string receipt_, string signature_, int quantity_)
		{
			ProductId = productId_;
			TransactionId = transactionId_;
			Receipt = receipt_;
			Signature = signature_;
			Quantity = quantity_;
		}
	}
	
	public class Response
	{
		public bool Success { get; private set; }
		public string Message { get; private set; }
		
		public Response(bool success_, string message_)
		{
			Success= success_;
			Message = message_;
		}
	}

	public class ProductListResponse : Response
	{
		public List<ProductData> ProductDataList { get; private set; }
		
		public ProductListResponse(bool success_, string message_, List<ProductData> productDataList_ )
			:base(success_, message_)
		{
			ProductDataList	= productDataList_;
		}

		/// <summary>
		/// Leaves ProductDataList null.
		/// </summary>
		public ProductListResponse(bool success_, string message_)
			:base(success_, message_)
		{
		}
		
		public static ProductListResponse CreateSuccessResponse(List<ProductData> productDataList_)
		{
			return new ProductListResponse(true, string.Empty, productDataList_);
		}

		public static ProductListResponse CreateFailureResponse(string error)
		{
			return new ProductListResponse(false, error);
		}
	}

	public class ProductPurchaseResponse : Response
	{
		public Transaction transaction { get; private set; }

		public ProductPurchaseResponse(bool success_, string message_, Transaction transaction_) : base (success_, message_)
		{
			transaction = transaction_;
		}

		/// <summary>
		/// Leaves transaction null.
		/// </summary>
		public ProductPurchaseResponse(bool success_, string message_)
			: base(success_, message_)
		{
		}

		public static ProductPurchaseResponse CreateSuccessResponse(Transaction t)
		{
			return new ProductPurchaseResponse(true, string.Empty, t);
		}

		public static ProductPurchaseResponse CreateFailureResponse(string error)
		{
			return new ProductPurchaseResponse(false, error);
		}

		/// <summary>
		/// Builds exactly what CreateFailureResponse builds: Success is false and the error is the
		/// message. A cancel therefore cannot be told apart from a failure by the Response alone.
		/// </summary>
		public static ProductPurchaseResponse CreateCancelResponse(string error)
		{
			return new ProductPurchaseResponse(false, error);
		}
	}


}
