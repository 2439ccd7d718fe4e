/*
 * Reads the attributes written on a member's syntax and keeps those named Key, StringLength,
 * ForeignKey and InverseProperty as plain values. The constructor walks each attribute list once
 * and matches each list by its attribute's simple name. ToString then joins whichever values are
 * set into one semicolon-separated summary.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MiroTro
{
    public class Atributos
    {
        public bool? IsKey { get; set; } = false;

        public int MaxLength { get; set;} = 0;
        public Atributos()
        {
        }

        public string ForeignKey { get; set; }

        public string InverseProperty { get; set; }

        public Atributos(SyntaxList<AttributeListSyntax> attributteList) : this()
        {
            if (attributteList.Count > 0) 
            {
                
                foreach (var attribute in attributteList) 
                {
                    // Only the first attribute in each bracketed list is read, and only a plain
                    // identifier name can match, so [KeyAttribute] or a namespace-qualified name
                    // matches no case and is skipped.
                    String? attrName = attribute.Attributes[0].ChildNodes().OfType<IdentifierNameSyntax>().FirstOrDefault()?.ToString();
                    
                    switch (attrName) 
                    {
                        case "Key":
                            IsKey = true;
                            break;
                        case "StringLength":

                            // The first argument's source text is parsed as an integer, so
                            // [StringLength(50)] gives 50, and a missing argument list falls back
                            // to "0".
                            MaxLength = int.Parse(attribute.Attributes[0]?.ArgumentList?.Arguments.FirstOrDefault()?.Expression.ToString() ?? "0");
                            
                            break;
                        case "ForeignKey":

                            // The whole argument list text is kept with its surrounding quotes
                            // trimmed, so [ForeignKey("CustomerId")] stores CustomerId.
                            ForeignKey = attribute.Attributes[0]?.ArgumentList?.Arguments.ToString().Trim('\"');

                            break;

                        case "InverseProperty":

                            InverseProperty = attribute.Attributes[0]?.ArgumentList?.Arguments.ToString().Trim('\"');

                            break;
                    }
                }
            }
        }

        public override string ToString()
        {
            List<string> atributosActivos = new List<string>();

            if (IsKey == true)
            {
                atributosActivos.Add("Iskey");
            }

            if (!String.IsNullOrEmpty(ForeignKey))
            {
                atributosActivos.Add("FK: " + ForeignKey);
            }

            if (!String.IsNullOrEmpty(InverseProperty))
            {
                atributosActivos.Add("IP: " + InverseProperty);
            }
            
            if (MaxLength > 0) 
            {
                atributosActivos.Add($"MaxLenght: {MaxLength}");
            }

            // Parts always appear in the same order, e.g. Iskey;FK: CustomerId;MaxLenght: 50, and
            // with nothing set the result is an empty string.
            return string.Join(";", atributosActivos); 
        }
    }
}
