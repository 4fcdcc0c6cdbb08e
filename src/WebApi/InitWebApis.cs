/*
 * Three reads that share one pattern: map the reply body with LitJson, copy its fields into
 * MachikoroClient.ViewModel.ServerModel, then call the view model's refresh for that data. Banners
 * stores banner entries. DeliveryMaster stores review points, dynamic config, the Android list and
 * quality info. ScheduleBuffEffect stores buff effect schedules. Any exception in mapping, copying
 * or refreshing comes back as JsonParseError.
 */
using System;
using UnityEngine;
using LitJson;
using Machikoro;
using Machikoro.Model;
namespace WebApi
{
    //---------------------------------------------------
    //お知らせを取得する
    //---------------------------------------------------
    public class Banners:AppWebApi
    {
        /// <summary>
        ///お知らせを取得する
        /// </summary>
        public Banners() :
            base( ApiId.Banners, false )
        {        
        }
        public Response response { get; private set; }
        /// <summary>
        /// レスポンスBODYの処理
        /// </summary>
        /// <param name="bodyJson">BODY</param>
        /// <returns>実行結果</returns>
        protected override WebApiErrorCode ProcResponseBody( string bodyJson )
        {
            try
            {
                // response is assigned before the view model is touched. It can therefore hold a
                // value even when a later step throws and JsonParseError is returned.
                response = JsonMapper.ToObject<Response>( bodyJson );
                var vm = MachikoroClient.ViewModel;
                MachikoroModel model = vm.ServerModel;
                // The banner array replaces model.banners outright, with no merge with earlier
                // entries.
                model.banners = response.banners;
                vm.UpdateBanners();
            }
            catch( Exception )
            {
                return WebApiErrorCode.JsonParseError;
            }
            return WebApiErrorCode.OK;
        }
        /// <summary>
		/// レスポンス
		/// </summary>
		public class Response
		{
			public BannerModel[] banners;
		}
    }
    //------------------------------------
    // Webから取得する情報を取得する
    //------------------------------------
    public class DeliveryMaster : AppWebApi
    {
        /// <summary>
        /// Webから取得する情報を取得する
        /// </summary>
        public DeliveryMaster() :
            base( ApiId.DeliveryMaster, false )
        {        
        }
        public Response response { get; private set; }
        /// <summary>
        /// レスポンスBODYの処理
        /// </summary>
        /// <param name="bodyJson">BODY</param>
        /// <returns>実行結果</returns>
        protected override WebApiErrorCode ProcResponseBody( string bodyJson )
        {
            try
            {
                response = JsonMapper.ToObject<Response>( bodyJson );
                var vm = MachikoroClient.ViewModel;
                MachikoroModel model = vm.ServerModel;
                // Because of these null checks, a null response clears all four fields and
                // UpdateReviewPoint still runs, instead of throwing into JsonParseError.
                model.review_points = response != null ? response.ReviewPoints : null;
                model.dynamic_config = response != null ? response.DynamicConfig : null;
                model.android_list = response != null ? response.AndroidList : null;
                model.quality_info = response != null ? response.QualityInfo : null;
                // Only UpdateReviewPoint is called here, although four fields were replaced.
                vm.UpdateReviewPoint();
            }
            catch( Exception )
            {
                return WebApiErrorCode.JsonParseError;
            }
            return WebApiErrorCode.OK;
        }
        /// <summary>
        /// レスポンス
        /// </summary>
        public class Response : DeliveredMasterModel
        {
        }
    }
    //------------------------------------
    // バフ効果の有効時間情報取得
    //------------------------------------
    public class ScheduleBuffEffect : AppWebApi
    {
        public ScheduleBuffEffect() :
            base( ApiId.ScheduleBuffEffect, false )
        {
        }
        /// <summary>
        /// レスポンス
        /// </summary>
        public Response response { get; private set; }
        /// <summary>
        /// レスポンスBODYの処理
        /// </summary>
        /// <param name="bodyJson">BODY</param>
        /// <returns>実行結果</returns>
        protected override WebApiErrorCode ProcResponseBody( string bodyJson )
        {
            try
            {
                response = JsonMapper.ToObject<Response>( bodyJson );
                var vm = MachikoroClient.ViewModel;
                // A null response throws here and is reported as JsonParseError, whereas
                // DeliveryMaster accepts null.
                vm.ServerModel.buff_effects = response.buff_effects;
                vm.UpdateScheduleBuffEffectViewModel();
            }
            catch( Exception )
            {
                return WebApiErrorCode.JsonParseError;
            }
            return WebApiErrorCode.OK;
        }
        /// <summary>
        /// レスポンス
        /// </summary>
        public class Response
        {
            public ScheduleBuffEffectModel[] buff_effects;
        }
    }
}
