/*
 * Pins three helper rules: query values are percent-escaped, email validation is false for null
 * and for a non-string, and an empty or JSON null product body parses to an empty list.
 */
using System.Collections.Generic;
using MiveRex.WinLssInventory.Helpers;
using Xunit;

namespace MiveRex.WinLssInventory.Tests
{
    [Collection("App")]
    public class HelperRulesTests
    {
        [Fact]
        public void CreateUriEscapesQueryValues()
        {
            var uri = UrlHelper.CreateUri("http://127.0.0.1:5080", "product", new KeyValuePair<string, object>("text", "A&B=C #1"));

            // &, =, space and # become %26, %3D, %20 and %23, so the whole value stays one query
            // parameter.
            Assert.Equal("?text=A%26B%3DC%20%231", uri.Query);
        }

        [Fact]
        public void EmailValidationRejectsNullAndNonTextValues()
        {
            Assert.True(Validator.IsValidEmail("lekaren@example.sk"));
            Assert.False(Validator.IsValidEmail(null));
            Assert.False(Validator.IsValidEmail(42));
        }

        [Fact]
        public void AnEmptyProductBodyGivesAnEmptyList()
        {
            Assert.Empty(HttpResponseHelper.ParseResponseProductDataItems(""));
            Assert.Empty(HttpResponseHelper.ParseResponseProductDataItems("null"));
        }
    }
}
