/*
 * Registers, on an IPuxIoCContainer, the types one entity needs for data access: the entity behind
 * its common interface, its DTO behind IPuxEntityDto, its data accessor behind IPuxDataAccessor,
 * and its repository. The DTO registration is the key that PuxDataAccessorBase.GetNewDTOFromEntity
 * later resolves; without it that method logs a warning and returns default. Both overloads
 * register in the same order and differ only in how the repository is keyed: the first uses its
 * concrete type or IPuxRepository, the second a caller-chosen repository interface.
 */
using PageUpX.Core.Entities;
using PageUpX.Core.IoC;
using PageUpX.DataAccess.Accessor;
using PageUpX.DataAccess.DataAccessor;

namespace PageUpX.DataAccess.Extensions
{
    public static class DataAccessIoCRegisterExtension
    {
        /// <summary>
        /// With the defaults (false, false, true) the accessor goes through Register and the
        /// repository is registered only as its concrete type, so callers resolve TRepository
        /// itself rather than IPuxRepository; registerRepositoryAsSingleton applies in either
        /// repository branch.
        /// </summary>
        public static void RegisterDataAccess<TEntity, TEntityDTO, TCommonInterface, TEntityIdType, TDataAccessor, TRepository>(
            this IPuxIoCContainer container,
            bool registerDataAccessorAsSingleton = false,
            bool registerRepositoryAsSingleton = false,
            bool registerRepositoryAsConcreteType = true
        )
            where TEntity : class, IPuxEntity<TEntityIdType>, TCommonInterface
            where TEntityDTO : class, IPuxEntityDto<TEntity, TEntityIdType>, TCommonInterface
            where TCommonInterface : class, IPuxEntity<TEntityIdType>
            where TDataAccessor : class, IPuxDataAccessor<TEntity, TCommonInterface, TEntityIdType>
            where TRepository : class, IPuxRepository<TEntity, TCommonInterface, TEntityIdType>
        {
            
            
            container.Register<TCommonInterface, TEntity>();
            // Keyed by the same closed IPuxEntityDto type that GetNewDTOFromEntity resolves; that
            // method then casts the FromEntity result back to the DTO type.
            container.Register<IPuxEntityDto<TEntity, TEntityIdType>, TEntityDTO>();

            // PuxRepositoryBase takes IPuxDataAccessor with these same type arguments in its
            // constructor, which is the key registered in both branches here.
            if (registerDataAccessorAsSingleton)
            {
                container.RegisterSingleton<IPuxDataAccessor<TEntity, TCommonInterface, TEntityIdType>, TDataAccessor>();
            }
            else
            {
                container.Register<IPuxDataAccessor<TEntity, TCommonInterface, TEntityIdType>, TDataAccessor>();
            }

            if (!registerRepositoryAsConcreteType)
            {
                if (registerRepositoryAsSingleton)
                {
                    container.RegisterSingleton<IPuxRepository<TEntity, TCommonInterface, TEntityIdType>, TRepository>();
                }
                else
                {
                    container.Register<IPuxRepository<TEntity, TCommonInterface, TEntityIdType>, TRepository>();
                }
            }
            else
            {
                if (registerRepositoryAsSingleton)
                {
                    container.RegisterConcreteTypeSingleton<TRepository>();
                }
                else
                {
                    container.RegisterConcreteType<TRepository>();
                }
            }
            
        }



        /// <summary>
        /// Used when the repository has its own interface: the constraint requires TRepository to
        /// implement TRepositoryInterface, and the repository is registered only under that
        /// interface, never as a concrete type or under IPuxRepository.
        /// </summary>
        public static void RegisterDataAccess<TEntity, TEntityDTO, TCommonInterface, TEntityIdType, TDataAccessor, TRepositoryInterface, TRepository>(
            this IPuxIoCContainer container,
            bool registerDataAccessorAsSingleton = false,
            bool registerRepositoryAsSingleton = false
        )
            where TEntity : class, IPuxEntity<TEntityIdType>, TCommonInterface
            where TEntityDTO : class, IPuxEntityDto<TEntity, TEntityIdType>, TCommonInterface
            where TCommonInterface : class, IPuxEntity<TEntityIdType>
            where TDataAccessor : class, IPuxDataAccessor<TEntity, TCommonInterface, TEntityIdType>
            where TRepositoryInterface : class, IPuxRepository<TEntity, TCommonInterface, TEntityIdType>
            where TRepository : class, TRepositoryInterface
        {


            container.Register<TCommonInterface, TEntity>();
            container.Register<IPuxEntityDto<TEntity, TEntityIdType>, TEntityDTO>();

            if (registerDataAccessorAsSingleton)
            {
                container.RegisterSingleton<IPuxDataAccessor<TEntity, TCommonInterface, TEntityIdType>, TDataAccessor>();
            }
            else
            {
                container.Register<IPuxDataAccessor<TEntity, TCommonInterface, TEntityIdType>, TDataAccessor>();
            }

            
            if (registerRepositoryAsSingleton)
            {
                container.RegisterSingleton<TRepositoryInterface, TRepository>();
            }
            else
            {
                container.Register<TRepositoryInterface, TRepository>();
            }

        }

    }
}
