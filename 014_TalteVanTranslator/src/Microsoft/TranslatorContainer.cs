using System;
using System.Data.Services.Client;

namespace Microsoft {
    /// <summary>
    /// Client of the translator web service, an OData service at the address the caller hands in.
    /// Translate asks for one text in another language; the caller sets the Credentials.
    /// </summary>
    public class TranslatorContainer : DataServiceContext {
        public TranslatorContainer(Uri serviceRoot) : base(serviceRoot) {
        }

        /// <summary>
        /// The service operation "Translate". Each parameter goes into the query as a quoted string,
        /// e.g. To='de'.
        /// </summary>
        public DataServiceQuery<Translation> Translate(String Text, String To, String From) {
            return CreateQuery<Translation>("Translate")
                .AddQueryOption("Text", QuoteValue(Text))
                .AddQueryOption("To", QuoteValue(To))
                .AddQueryOption("From", QuoteValue(From));
        }

        private static String QuoteValue(String value) {
            return "'" + Uri.EscapeDataString(value.Replace("'", "''")) + "'";
        }
    }
}
