/*
 * Describes a product edition by enum ID, full name and abbreviation, and lists ten known
 * editions. The list comes from a private static property that builds new objects on every read,
 * so there is no shared mutable state between calls. GetProductList hands out that table.
 * GetUpdateProductList maps a given edition to a subset of editions that always starts with the
 * edition itself, and falls back to the whole table for IDs without a case. GetProductName looks
 * up a full name by ID in the same table.
 */
using System.Collections.Generic;
using System.Linq;
using com.fennozo.CRSGlobals.Constants;

namespace com.fennozo.CRSGlobals;

public sealed class Product
{

    private Constants.Enums.CRSProduct _productID;
    private string _productName;
    private string? _productAbbr;

    /// <summary>
    /// Builds a new list of ten Product objects on each read, so each caller gets its own list;
    /// adding or removing entries in a returned list does not change later results.
    /// </summary>
    private static List<Product> _productList
    {
        get
        {
            List<Product> _productList = new List<Product>
            {
                new Product(Constants.Enums.CRSProduct.CRS_PRODUCTID_STD_LITE, "Standard Lite Edition", "STD Lite"),
                new Product(Constants.Enums.CRSProduct.CRS_PRODUCTID_STD_BASIC, "Standard Basic Edition", "STD Basic"),
                new Product(Constants.Enums.CRSProduct.CRS_PRODUCTID_STD_FULL, "Standard Edition", "STD"),
                new Product(Constants.Enums.CRSProduct.CRS_PRODUCTID_STD_RSA, "Standard Road Assist Edition", "STD RSA"),
                new Product(Constants.Enums.CRSProduct.CRS_PRODUCTID_RDW_LITE, "RDW Lite Edition", "RDW Lite"),
                new Product(Constants.Enums.CRSProduct.CRS_PRODUCTID_RDW, "RDW Edition", "RDW"),
                new Product(Constants.Enums.CRSProduct.CRS_PRODUCTID_RDW_PLUS, "RDW+ Edition", "RDW+"),
                new Product(Constants.Enums.CRSProduct.CRS_PRODUCTID_RDW_PLUS_LITE, "RDW+ Lite Edition", "RDW+ Lite"),
                new Product(Constants.Enums.CRSProduct.CRS_PRODUCTID_RDW_RSA, "RDW Road Assist Edition", "RDW RSA"),
                new Product(Constants.Enums.CRSProduct.CRS_PRODUCTID_VIN, "VIN Edition", "VIN"),
            };
            return _productList;
        }
    }

    /// <summary>
    /// The enum value that identifies the edition; GetProductName and GetUpdateProductList both key
    /// on it.
    /// </summary>
    public Constants.Enums.CRSProduct PRODUCTID
    {
        get => _productID;
        set => _productID = value;
    }

    public string PRODUCTNAME
    {
        get => _productName;
        set => _productName = value;
    }

    public string? PRODUCTABBR
    {
        get => _productAbbr;
        set => _productAbbr = value;
    }

    /// <summary>
    /// Leaves PRODUCTID at enum value 0 and both names null, so ToString then returns null.
    /// </summary>
    public Product()
    {
    }

    public Product(Constants.Enums.CRSProduct productID, string productName, string productAbbreviation)
    {
        _productID = productID;
        _productName = productName;
        _productAbbr = productAbbreviation;
    }

    public override string ToString()
    {
        return PRODUCTNAME;
    }

    /// <summary>
    /// Instance method, though it reads only static data; returns a fresh list on each call, in the
    /// order of the table.
    /// </summary>
    public List<Product> GetProductList()
    {
        return _productList;
    }

    /// <summary>
    /// Every case creates new Product objects, separate from those in GetProductList. Product does
    /// not override Equals, so compare entries by PRODUCTID rather than by reference.
    /// </summary>
    public List<Product> GetUpdateProductList(Constants.Enums.CRSProduct productID)
    {
        List<Product> updateProductList = new List<Product>();
        switch (productID)
        {
            // Example: STD_FULL yields four entries in this order: STD, RDW, VIN and RDW+. The
            // input edition comes first, as in every case.
            case Constants.Enums.CRSProduct.CRS_PRODUCTID_STD_FULL:
                updateProductList.Add(new Product(Constants.Enums.CRSProduct.CRS_PRODUCTID_STD_FULL, "Standard Edition", "STD"));
                updateProductList.Add(new Product(Constants.Enums.CRSProduct.CRS_PRODUCTID_RDW, "RDW Edition", "RDW"));
                updateProductList.Add(new Product(Constants.Enums.CRSProduct.CRS_PRODUCTID_VIN, "VIN Edition", "VIN"));
                updateProductList.Add(new Product(Constants.Enums.CRSProduct.CRS_PRODUCTID_RDW_PLUS, "RDW+ Edition", "RDW+"));
                break;
            
            // STD_LITE yields the largest subset, six entries. It has every edition except
            // RDW_LITE, RDW+ Lite and both RSA editions.
            case Constants.Enums.CRSProduct.CRS_PRODUCTID_STD_LITE:
                updateProductList.Add(new Product(Constants.Enums.CRSProduct.CRS_PRODUCTID_STD_LITE, "Standard Lite Edition", "STD Lite"));
                updateProductList.Add(new Product(Constants.Enums.CRSProduct.CRS_PRODUCTID_STD_BASIC, "Standard Basic Edition", "STD Basic"));
                updateProductList.Add(new Product(Constants.Enums.CRSProduct.CRS_PRODUCTID_STD_FULL, "Standard Edition", "STD"));
                updateProductList.Add(new Product(Constants.Enums.CRSProduct.CRS_PRODUCTID_RDW, "RDW Edition", "RDW"));
                updateProductList.Add(new Product(Constants.Enums.CRSProduct.CRS_PRODUCTID_VIN, "VIN Edition", "VIN"));
                updateProductList.Add(new Product(Constants.Enums.CRSProduct.CRS_PRODUCTID_RDW_PLUS, "RDW+ Edition", "RDW+"));
                break;

            case Constants.Enums.CRSProduct.CRS_PRODUCTID_STD_BASIC:
                updateProductList.Add(new Product(Constants.Enums.CRSProduct.CRS_PRODUCTID_STD_BASIC, "Standard Basic Edition", "STD Basic"));
                updateProductList.Add(new Product(Constants.Enums.CRSProduct.CRS_PRODUCTID_STD_FULL, "Standard Edition", "STD"));
                updateProductList.Add(new Product(Constants.Enums.CRSProduct.CRS_PRODUCTID_RDW, "RDW Edition", "RDW"));
                updateProductList.Add(new Product(Constants.Enums.CRSProduct.CRS_PRODUCTID_VIN, "VIN Edition", "VIN"));
                updateProductList.Add(new Product(Constants.Enums.CRSProduct.CRS_PRODUCTID_RDW_PLUS, "RDW+ Edition", "RDW+"));
                break;

            // The RSA editions map only to RSA editions.
            case Constants.Enums.CRSProduct.CRS_PRODUCTID_STD_RSA:
                updateProductList.Add(new Product(Constants.Enums.CRSProduct.CRS_PRODUCTID_STD_RSA, "Standard Road Assist Edition", "STD RSA"));
                updateProductList.Add(new Product(Constants.Enums.CRSProduct.CRS_PRODUCTID_RDW_RSA, "RDW Road Assist Edition", "RDW RSA"));
                break;

            // Like RDW_PLUS below, this returns a one-entry list holding just the edition itself.
            case Constants.Enums.CRSProduct.CRS_PRODUCTID_RDW_RSA:
                updateProductList.Add(new Product(Constants.Enums.CRSProduct.CRS_PRODUCTID_RDW_RSA, "RDW Road Assist Edition", "RDW RSA"));
                break; 

            case Constants.Enums.CRSProduct.CRS_PRODUCTID_RDW:
                updateProductList.Add(new Product(Constants.Enums.CRSProduct.CRS_PRODUCTID_RDW, "RDW Edition", "RDW"));
                updateProductList.Add(new Product(Constants.Enums.CRSProduct.CRS_PRODUCTID_RDW_PLUS, "RDW+ Edition", "RDW+"));
                break;

            case Constants.Enums.CRSProduct.CRS_PRODUCTID_VIN:
                updateProductList.Add(new Product(Constants.Enums.CRSProduct.CRS_PRODUCTID_VIN, "VIN Edition", "VIN"));
                updateProductList.Add(new Product(Constants.Enums.CRSProduct.CRS_PRODUCTID_RDW_PLUS, "RDW+ Edition", "RDW+"));
                break;

            case Constants.Enums.CRSProduct.CRS_PRODUCTID_RDW_PLUS:
                updateProductList.Add(new Product(Constants.Enums.CRSProduct.CRS_PRODUCTID_RDW_PLUS, "RDW+ Edition", "RDW+"));
                break;

            case Constants.Enums.CRSProduct.CRS_PRODUCTID_RDW_PLUS_LITE:
                updateProductList.Add(new Product(Constants.Enums.CRSProduct.CRS_PRODUCTID_RDW_PLUS_LITE, "RDW+ Lite Edition", "RDW+ Lite"));
                updateProductList.Add(new Product(Constants.Enums.CRSProduct.CRS_PRODUCTID_RDW_PLUS, "RDW+ Edition", "RDW+"));
                break;
            
            // Reached by RDW_LITE, which has no case of its own, and by any other value; it
            // returns all ten editions instead of a subset.
            default:
                updateProductList =  GetProductList();
                break;
        }
        return updateProductList;
    }

    /// <summary>
    /// Static lookup over a freshly built table. SingleOrDefault returns null when no entry has
    /// that ID and would throw if two entries shared one.
    /// </summary>
    public static string GetProductName(Constants.Enums.CRSProduct activatedProduct)
    {
        return _productList.Where(p => p.PRODUCTID.Equals(activatedProduct)).Select(p => p.PRODUCTNAME).SingleOrDefault();
    }
}
