/*
 * Contract for an error sink. Errors are collected with AddError and shown with ShowErrorToUser,
 * while ShowErrorOnAdding says whether each added error should be shown at once.
 */
using System;

namespace Welvidor.GlobalEntities
{
    public interface IErrorHandler
    {
        /// <summary>
        /// Global 오류는 Error Handler를 사용해서 사용자에게 보여준다.
        /// 확인 버튼을 누르면 리스트에서 해당 오류 삭제
        /// </summary>
        void ShowErrorToUser(Exception error);

        /// <summary>
        /// 오류가 발생하면 error list에 계속 추가함
        /// </summary>
        void AddError(Exception error);
        
        /// <summary>
        /// For TEST : 오류가 발생할때마다 예외 Exception 을 사용자에게 보여줘야하나?
        /// </summary>
        bool ShowErrorOnAdding();
    }
}
