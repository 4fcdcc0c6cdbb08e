/*
 * Fetches the card book list. The parsed card_books array replaces card_book_list on the client's
 * server model before UpdateCardBookList runs, so the view model rebuilds from this response. Any
 * exception in these steps, not only one from parsing, is reported as JsonParseError.
 */
using UnityEngine;
using Machikoro.Model;
using LitJson;

namespace WebApi
{
    /// <summary>
    /// カードブック一覧 API
    /// </summary>
    public class CardBooksList : AppWebApi
    {
        public class Response
        {
            public CardBookModel[] card_books;
        }

        public CardBooksList() : base( ApiId.CardBooksList, false)
        {
        }

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            try
            {
                Response response   = JsonMapper.ToObject<Response>( bodyJson );
                var model           = Machikoro.MachikoroClient.ViewModel.ServerModel;
                model.card_book_list = response.card_books;
                var viewModel       = Machikoro.MachikoroClient.ViewModel;
                viewModel.UpdateCardBookList();
            }
            catch (System.Exception)
            {
                return WebApiErrorCode.JsonParseError;
            }
            return WebApiErrorCode.OK;
        }
    }
}
